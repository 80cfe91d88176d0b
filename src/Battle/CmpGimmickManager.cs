/*
 * Drives the timed appearance of enemies in a hunting stage. SettingStageData stores the parsed
 * waves and the time limit. SetFirstWaveRound and NextWaveRound step through the waves, and each
 * step appends that wave's enemies to waitEnemyList_. Update runs a small state machine begun by
 * SetStart: it seeds a millisecond timer from SetFirstGimmicTime, then each frame releases every
 * waiting enemy whose whole-second timer_ has passed, asking enemySummonDelegate_ whether the
 * enemy may appear. The GetSetup methods let callers take enemies out of the waiting list
 * directly, either those with timer_ 0 or those matching saved data, so Update does not release
 * them again.
 */
using System.Collections;
using UnityEngine;

namespace Battle
{
    /// <summary>
    /// マップのギミック管理.
    /// </summary>
    public class CmpGimmickManager : MonoBehaviour
    {
        /// <summary>敵召喚デリゲート.</summary>
        public delegate bool OnEnemySummon(ParserHuntingStage.Enemy _enemy);

        /// <summary>ウェーブ情報データ.</summary>
        ParserHuntingStage.Wave[] waveList_;

        /// <summary>ステージメイン情報.</summary>
        ParserHuntingStage.MainInfo mainInfo_;

        /// <summary>召喚するときの猶予時間.</summary>
        private float firstGimmicTime_;

        /// <summary>ステージ名.</summary>
        public string stageName_ { get; private set; }

        /// <summary>ステージ画像へのパス.</summary>
        public string stageImgPath_ { get; private set; }

        /// <summary>ウェーブ数を取得します.</summary>
        public int waveCount_ { get; private set; }

        /// <summary>ウェーブ経過時.</summary>
        public float gimmicTimer_ { get; private set; }

        /// <summary>制限時間.</summary>
        public int timeLimit_ { get; private set; }

        /// <summary>今のウェーブのパーティー位置情報.</summary>
        public SquaresPosition currentWavePartyPos_ { get; private set; }

        /// <summary>今のウェーブのパーティー位置の方向情報.</summary>
        public PartyAreaDirection currentWaveDirection_ { get; private set; }

        /// <summary>今のカメラの中心情報.</summary>
        public SquaresPosition currentWaveCenter_ { get; private set; }

        /// <summary>今のウェーブラウンド数.</summary>
        public int currentWaveRound_ { get; private set; }

        /// <summary>今のウェーブの最大の敵の数.</summary>
        public int currentWaveEnemyMax_ { get; private set; }

        /// <summary>今のウェーブの敵リスト.</summary>
        public ParserHuntingStage.Enemy[] currentWaveEnemyList_ { get; private set; }

        /// <summary>ウェイト中の敵リスト.</summary>
        public ArrayList waitEnemyList_;

        /// <summary>一時的に召喚した敵格納リスト.</summary>
        private ArrayList tempPopEnemyList_;

        /// <summary>敵召喚デリゲートクラス.</summary>
        public OnEnemySummon enemySummonDelegate_;

        /// <summary>
        /// ステート.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// Idle ignores Update; Start runs one set-up frame and then moves to Playing; End
            /// falls back to Idle on the next frame.
            /// </summary>
            Idle = 0,   // 未動作.
            Start,      // 開始.
            Playing,    // プレイ中.
            End         // 終了.
        }

        /// <summary>ステート.</summary>
        State state_;

        /// <summary>
        /// 終了前に呼び出し.
        /// </summary>
        void OnDestroy()
        {
            // Each array slot is emptied before the array itself is dropped, and the summon
            // delegate is released below.
            if (waveList_ != null)
            {
                for (int i = 0; i < waveList_.Length; i++)
                {
                    waveList_[i] = null;
                }
                waveList_ = null;
            }

            if (currentWaveEnemyList_ != null)
            {
                for (int i = 0; i < currentWaveEnemyList_.Length; i++)
                {
                    currentWaveEnemyList_[i] = null;
                }
                currentWaveEnemyList_ = null;
            }

            enemySummonDelegate_ = null;
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        void Awake()
        {
            // Both lists are created here rather than in SettingStageData, so SetCurrentWaveData
            // and Update can use them as soon as the component exists.
            waitEnemyList_ = new ArrayList();
            tempPopEnemyList_ = new ArrayList();
        }

        /// <summary>
        /// 準備.
        /// </summary>
        void Start()
        {
        }

        /// <summary>
        /// 毎フレーム処理.
        /// </summary>
        void Update()
        {
            switch (state_)
            {
                case State.Idle:
                    // 未稼働.
                    break;
                case State.Start:
                    // 初回の処理.
                    if (firstGimmicTime_ < 0.0f)
                    {
                        // A negative start time means the wave begins from zero and every waiting
                        // enemy is kept.
                        gimmicTimer_ = 0.0f;
                    }
                    else
                    {
                        // Resuming part-way: the timer jumps to the given millisecond value, and
                        // enemies due before that whole second are dropped rather than summoned.
                        // Example: 5500 gives floor(5.5) = 5, so enemies with timer_ 0 to 4 are
                        // removed.
                        gimmicTimer_ = firstGimmicTime_;

                        // 開始タイマーより小さいものは待機リストから外す.
                        ArrayList removeEnemyList = new ArrayList();
                        // Matches are gathered first and removed afterwards, because removing from
                        // waitEnemyList_ while foreach walks it would throw.
                        foreach (ParserHuntingStage.Enemy enemy in waitEnemyList_)
                        {
                            if (enemy.timer_ < Mathf.FloorToInt(gimmicTimer_ / 1000.0f))
                            {
                                removeEnemyList.Add(enemy);
                            }
                        }
                        foreach (ParserHuntingStage.Enemy enemy in removeEnemyList)
                        {
                            waitEnemyList_.Remove(enemy);
                        }
                        removeEnemyList.Clear();
                    }
                    // The Start state lasts exactly one frame.
                    state_ = State.Playing;
                    break;
                case State.Playing:
                    // gimmicTimer_ counts milliseconds, while timer_ values are compared in whole
                    // seconds.
                    gimmicTimer_ += 1000.0f * Time.deltaTime;

                    if (waitEnemyList_ != null)
                    {
                        // An enemy with timer_ 3 is released on the first frame where gimmicTimer_
                        // reaches 4000, since floor(3999 / 1000) = 3 is not greater than 3.
                        int timer = Mathf.FloorToInt(gimmicTimer_ / 1000.0f);
                        // tempPopEnemyList_ only carries this frame's releases; they are removed
                        // from waitEnemyList_ after the loop so the index walk is not disturbed.
                        tempPopEnemyList_.Clear();

                        for (int i = 0; i < waitEnemyList_.Count; ++i)
                        {
                            ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)waitEnemyList_[i];
                            if (enemy == null)
                            {
                                continue;
                            }

                            if (enemy.timer_ < timer)
                            {
                                bool bSummon = true;

                                // With no delegate set, every due enemy is treated as summoned.
                                if (enemySummonDelegate_ != null)
                                {
                                    // ギミック部分で敵を召喚してよいかチェック.
                                    bSummon = enemySummonDelegate_.Invoke(enemy);
                                }

                                if (bSummon)
                                {
                                    tempPopEnemyList_.Add(enemy);
                                }
                                else
                                {
                                    // A refused enemy stays waiting and becomes due one second
                                    // later. The increment changes the Enemy object itself, so the
                                    // change also shows in the wave's enemy array that holds the
                                    // same object.
                                    ++enemy.timer_;
                                }
                            }
                        }

                        if (0 < tempPopEnemyList_.Count)
                        {
                            for (int i = 0; i < tempPopEnemyList_.Count; ++i)
                            {
                                ParserHuntingStage.Enemy removeEnemy = (ParserHuntingStage.Enemy)tempPopEnemyList_[i];
                                waitEnemyList_.Remove(removeEnemy);
                            }
                        }
                    }
                    break;

                // End only returns to Idle; it clears neither the timer nor the waiting list.
                case State.End:
                    state_ = State.Idle;
                    break;
            }
        }

        /// <summary>
        /// 開始状態に変更.
        /// </summary>
        public void SetStart()
        {
            // Takes effect on the next Update, which applies firstGimmicTime_ before switching to
            // Playing.
            state_ = State.Start;
        }

        /// <summary>
        /// プレイ状態に変更.
        /// </summary>
        public void SetPlaying()
        {
            // Skips the Start frame, so firstGimmicTime_ is not applied and the timer carries on
            // from its current value.
            state_ = State.Playing;
        }

        /// <summary>
        /// 終了状態に変更.
        /// </summary>
        public void SetEnd()
        {
            state_ = State.End;
        }

        /// <summary>
        /// ステージデータをセットします.
        /// </summary>
        /// <param name="_parser">パーサ.</param>
        public void SettingStageData(ParserHuntingStage _parser)
        {
            if (_parser == null)
            {
                throw new UnityException("CmpGimmickManager#SettingStageData Wave Data Null.");
            }

            // mainInfo_ is kept so GetTimeLimit can read time_ for every later wave.
            mainInfo_ = _parser.mainInfo_;

            // ステージ名.
            stageName_ = "ステージ1";

            // ステージの背景.
            stageImgPath_ = _parser.mainInfo_.background_;

            // ウェーブ情報取得.
            ParserHuntingStage.WaveInfo waveInfo = _parser.waveInfo_;
            // The wave count follows the wave array. The round is reset to 0 at the end of this
            // method, and a later SetFirstWaveRound call replaces that value.
            waveCount_ = waveInfo.wave_.Length;
            waveList_ = _parser.waveInfo_.wave_;
            if (waveList_ == null)
            {
                throw new UnityException("CmpGimmickManager#SettingStageData Wave Data Null.");
            }
            else
            {
                if (waveList_.Length != waveCount_)
                {
                    waveCount_ = waveList_.Length;
                }
            }

            // 現在のラウンド数を初期化.
            currentWaveRound_ = 0;
        }

        /// <summary>
        /// 現在のウェーブが最終ウェーブかチェック.
        /// </summary>
        public bool CheckCurrentLastWave()
        {
            // Example: with 3 waves, round 2 is the last one.
            if (currentWaveRound_ + 1 == waveCount_)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ウェーブスタートラウンド数を指定.
        /// </summary>
        /// <param name="_firstRound">スタートラウンド数.</param>
        public void SetFirstWaveRound(int _firstRound)
        {
            // スタートラウンド数が不正ならば.
            if (_firstRound < 0)
            {
                _firstRound = 0;
            }

            // Stored one below the requested round because NextWaveRound increments before
            // loading: 2 becomes 1 here, and NextWaveRound then loads wave 2. Negative input is
            // clamped so that the first NextWaveRound loads wave 0.
            currentWaveRound_ = _firstRound - 1;
        }

        /// <summary>
        /// スタートラウンド時点でウェーブ終了させるタイムを指定.
        /// </summary>
        /// <param name="_firstTime">スタートラウンド時点でウェーブ終了させるタイム.</param>
        public void SetFirstGimmicTime( float _firstTime )
        {
            // Read once, in the Start state of Update; a negative value means no offset.
            firstGimmicTime_ = _firstTime;
        }

        /// <summary>
        /// 次のウェーブに変更.
        /// </summary>
        public bool NextWaveRound()
        {
            // Returns false once the round passes the last wave, leaving currentWaveRound_ at or
            // above waveCount_ and the current wave data unchanged.
            ++currentWaveRound_;
            if (waveCount_ <= currentWaveRound_)
            {
                return false;
            }

            // 現在のウェーブデータセット.
            SetCurrentWaveData();

            return true;
        }

        /// <summary>
        /// 現在のウェーブデータセット.
        /// </summary>
        void SetCurrentWaveData()
        {
            // タイムを再取得.
            timeLimit_ = GetTimeLimit();

            // 現在のウェーブ情報取得.
            ParserHuntingStage.Wave wave = GetWave(currentWaveRound_);

            // 現在の敵データ情報を取得.
            currentWaveEnemyList_ = wave.enemyList_;
            // currentWaveEnemyMax_ is the full length of the wave's list, counting every enemy
            // whether or not it has been released.
            currentWaveEnemyMax_ = currentWaveEnemyList_.Length;

            for (int i = 0; i < currentWaveEnemyList_.Length; i++)
            {
                // Enemies are appended, not swapped in, so any enemy still waiting from an earlier
                // wave stays in waitEnemyList_ alongside them.
                waitEnemyList_.Add(currentWaveEnemyList_[i]);
            }

            // 現在のパーティーエリア情報取得.
            currentWavePartyPos_ = new SquaresPosition(wave.partyArea_.x_, wave.partyArea_.y_);
            // CmpSquares turns the wave's numeric area type into a PartyAreaDirection.
            currentWaveDirection_ = CmpSquares.IntToPartyAreaDirection(wave.partyAreaTypeNo_);

            // カメラ情報取得.
            currentWaveCenter_ = new SquaresPosition(wave.cameraCenter_.x_, wave.cameraCenter_.y_);

        }

        /// <summary>
        /// ステージの全ての敵データを取得.
        /// </summary>
        public ArrayList GetAllEnemyList()
        {
            // Collects every wave's enemies in wave order without touching waitEnemyList_.
            ArrayList allEnemyList = new ArrayList();
            for( int round = 0; round < waveCount_; ++round )
            {
                ParserHuntingStage.Wave wave = GetWave(round);
                for( int i = 0; i < wave.enemyList_.Length; ++i )
                {
                    allEnemyList.Add(wave.enemyList_[i]);
                }
            }
            return allEnemyList;
        }

        /// <summary>
        /// 指定したウェーブ情報を取得.
        /// </summary>
        /// <param name="_round">ウェーブ情報(要素番号.</param>
        public ParserHuntingStage.Wave GetWave( int _round )
        {
            // Rounds at or beyond waveCount_ give null.
            if(waveCount_ <= _round )
            {
                return null;
            }

            return waveList_[_round];
        }

        /// <summary>
        /// 制限時間取得.
        /// </summary>
        public int GetTimeLimit()
        {
            // Every wave uses the stage-wide time_ from mainInfo_.
            return mainInfo_.time_;
        }


        /// <summary>
        /// ウェーブ経過時間.
        /// </summary>
        public float GetCurrentWaveTime()
        {
            // Converts milliseconds to seconds, keeping the fraction.
            return (gimmicTimer_ / 1000.0f);
        }


        /// <summary>
        /// ギミックタイマー(ミリ秒)を取得.
        /// </summary>
        /// <returns></returns>
        public float GetGimmicTimer()
        {
            return gimmicTimer_;
        }

        /// <summary>
        /// 出現タイマーが0を指定している敵を取得.
        /// </summary>
        public ArrayList GetSetupFirstEnemy()
        {
            // Returns enemies that appear immediately and takes them out of waitEnemyList_, so
            // Update does not release them again.
            ArrayList list = new ArrayList();
            
            if(waitEnemyList_ != null )
            {
                for (int i = 0; i < waitEnemyList_.Count; ++i)
                {
                    // 出現タイマーが0か?
                    ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)waitEnemyList_[i];
                    // Only exactly 0 matches; an enemy postponed by a refused summon has timer_
                    // above 0.
                    if (enemy.timer_ == 0)
                    {
                        list.Add(enemy);
                    }
                }

                // リストから削除.
                for (int i = 0; i < list.Count; ++i)
                {
                    ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)list[i];
                    waitEnemyList_.Remove(enemy);
                }
            }

            return list;
        }

        /// <summary>
        /// 保存された敵情報に一致する待機中の敵を取得.
        /// </summary>
        public ArrayList GetSetupFirstEnemy(ParserHuntingStage.Enemy[] _saveEnemyList)
        {
            // Restores a saved battle. Each waiting enemy whose temp_id_ appears in _saveEnemyList
            // gets the saved position and hp and is removed from the waiting list; waiting enemies
            // absent from the saved list stay waiting.
            ArrayList list = new ArrayList();

            if (waitEnemyList_ != null)
            {
                for(int i = 0; i < waitEnemyList_.Count; ++i)
                {
                    ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)waitEnemyList_[i];
                    // A null saved list returns an empty list and leaves waitEnemyList_ unchanged.
                    if( _saveEnemyList != null)
                    {
                        ParserHuntingStage.Enemy saveEnemy = null;
                        foreach (ParserHuntingStage.Enemy info in _saveEnemyList)
                        {
                            // The first saved entry with the same temp_id_ is the one used.
                            if (enemy.temp_id_ == info.temp_id_)
                            {
                                saveEnemy = info;
                                break;
                            }
                        }
                        if( saveEnemy != null)
                        {
                            // Values are copied onto the waiting enemy object, so the returned
                            // entries are the wave's own objects, not the saved ones.
                            enemy.pos_.x_ = saveEnemy.pos_.x_;
                            enemy.pos_.y_ = saveEnemy.pos_.y_;
                            enemy.hp_ = saveEnemy.hp_;

                            list.Add(enemy);
                        }
                    }
                }
                
                // リストから削除.
                for (int i = 0; i < list.Count; ++i)
                {
                    ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)list[i];
                    waitEnemyList_.Remove(enemy);
                }
            }

            return list;
        }


        /// <summary>
        /// 出現する敵全部取得.
        /// </summary>
        public ArrayList GetSetupSecondaryEnemy()
        {
            // Unlike the GetSetupFirstEnemy overloads, this returns a new list of every waiting
            // enemy and leaves waitEnemyList_ as it is.
            ArrayList list = new ArrayList();

            if (waitEnemyList_ != null)
            {
                for (int i = 0; i < waitEnemyList_.Count; ++i)
                {
                    ParserHuntingStage.Enemy enemy = (ParserHuntingStage.Enemy)waitEnemyList_[i];
                    
                    list.Add(enemy);
                }
            }

            return list;
        }

        /// <summary>
        /// ギミック以後の敵がもういないかチェック.
        /// </summary>
        public bool CheckWaiteEnemy()
        {
            // 敵リストが無い場合はもう絶対に後から出現しない.
            if (waitEnemyList_ != null && waitEnemyList_.Count == 0)
            {
                // A null list gives false, as does any enemy still waiting.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 最初のウェーブかチェック.
        /// </summary>
        public bool CheckFirstWave()
        {
            // True only for round 0; the -1 left by SetFirstWaveRound(0) before NextWaveRound
            // gives false.
            return currentWaveRound_ == 0 ? true : false;
        }

    }
}
