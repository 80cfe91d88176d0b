/*
 * Draws the enemy gauge of a war wave and grades the result from what is left of the enemy score.
 * SetScore sets the full value. AddFriendScore lowers the real remaining score and sets the drain
 * speed, and StartDamageEffect moves the main bar to that score. Update then drains the red damage
 * bar and the border frame by frame. ResetScore refills the enemy by half of what remains, and
 * GetResult and IsWin compare the remainder against fixed fractions of the full score.
 */
using UnityEngine;

public class CmpWarWaveBar : MonoBehaviour
{
    /// <summary>敵ゲージ</summary>
    public GameObject bar_enemy_;
    /// <summary>敵ダメージゲージ</summary>
    public GameObject bar_enemy_damage_;
    /// <summary>味方ゲージ</summary>
    public CmpWarHitCount hit_friend_;
    /// <summary>ゲージ枠</summary>
    public GameObject border_;
    public GameObject pos_right_;
    public GameObject pos_left_;

    /// <summary>
    /// Divisor that turns the pending drop into a per-frame step for the red bar.
    /// </summary>
    readonly int RED_BAR_DOWN_SPEED = 100;

    /// <summary>
    /// Fractions of the full score. At or below 25% left is a victory, and at or below 50% is a
    /// narrow victory.
    /// </summary>
    readonly float PERCENTAGE_NARROW_VICTORY = 0.5f;
    readonly float PERCENTAGE_VICTORY = 0.25f;

    /// <summary>敵スコア</summary>
    int default_score_enemy_;
    /// <summary>敵スコア 減算用変数</summary>
    float enemy_score_;
    /// <summary>敵ゲージ変動値</summary>
    float score_;
    /// <summary>前回の敵ゲージ値</summary>
    float prev_socre_;
    /// <summary>1フレーム当たりの変動フレーム数</summary>
    float speed_;

    /// <summary>スコア取得</summary>
    public float GetScore()
    {
        return this.enemy_score_;
    }

    private void Start()
    {
   
    }

    private void Update()
    {
        // Runs only while the damage value is above the shown value, which happens after
        // StartDamageEffect lowers score_. Each frame the damage value steps down by speed_ and is
        // clamped at score_.
        if (score_ < prev_socre_)
        {
            prev_socre_ -= speed_;

            if (score_ >= prev_socre_)
            {
                prev_socre_ = score_;
            }

            UpdateRedBar();
        }
    }

    /// <summary>敵ゲージ変動値を更新</summary>
    void UpdateBar()
    {
        if (score_ <= 0)
        {
            bar_enemy_.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            // 最大のスコアが0のとき left_のポジションに枠を持ってくる
            border_.transform.localPosition = pos_left_.transform.localPosition;
            return;
        }

        // Fraction of the full score that is left. The border sits that far from pos_left_ toward
        // pos_right_, so left -2, right 2 and a fraction of 0.5 put it at 0.
        float scale = score_ / default_score_enemy_;

        Vector3 fillPos; fillPos = new Vector3();
        fillPos.x = (pos_right_.transform.localPosition.x - pos_left_.transform.localPosition.x) * scale
              + pos_left_.transform.localPosition.x;

        border_.transform.localPosition = fillPos;

        // The bar's x scale is the fraction times 20, so a full gauge is 20 wide.
        scale *= 20.0f;
        bar_enemy_.transform.localScale = new Vector3(scale, 1.0f, 1.0f);
    }
    /// <summary>
    /// Same layout as UpdateBar, but it uses the lagging prev_socre_ and sets the damage bar, so
    /// the border follows the red bar while it drains.
    /// </summary>
    void UpdateRedBar()
    {
        if (prev_socre_ <= 0)
        {
            bar_enemy_.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            bar_enemy_damage_.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
            // 最大のスコアが0のとき left_のポジションに枠を持ってくる
            border_.transform.localPosition = pos_left_.transform.localPosition;
            return;
        }

        float scale = prev_socre_ / default_score_enemy_;

        // ゲージ枠を移動
        Vector3 fillPos; fillPos = new Vector3();
        fillPos.x = (pos_right_.transform.localPosition.x - pos_left_.transform.localPosition.x) * scale
              + pos_left_.transform.localPosition.x;

        border_.transform.localPosition = fillPos;

        scale *= 20.0f;
        bar_enemy_damage_.transform.localScale = new Vector3(scale, 1.0f, 1.0f);
    }

    public void EndRound()
    {
        
    }
    
    /// <summary>スコアをセット</summary>
    public void SetScore(int _enemy)
    {   
        this.default_score_enemy_ = _enemy;
        this.enemy_score_ = this.default_score_enemy_;
        this.score_ = this.enemy_score_;
        this.prev_socre_ = this.enemy_score_;
        UpdateBar();
        UpdateRedBar();
    }
    /// <summary>スコア補間生成</summary>
    public void ResetScore( bool isMax = false )
    {
        // The remaining score grows by half of itself, capped at the full score, or jumps to full
        // when isMax is set. With a full score of 1000, 400 left becomes 600, while 800 left would
        // become 1200 and is capped at 1000.
        score_ = enemy_score_;

        // 50%
        float newScore = score_;
        newScore += (newScore*50.0f)/ 100.0f;
        if( isMax ){
            newScore = default_score_enemy_;
        }
        if (newScore > default_score_enemy_ )
        {
            newScore = default_score_enemy_;
        }

        enemy_score_=newScore;
        score_=newScore;
        prev_socre_ = score_;

        UpdateBar();
        
        // Both bars are made equal and prev_socre_ matches score_, so no drain runs after a
        // refill.
        ResetScoreDamage();
    }

    void ResetScoreDamage()
    {
        this.bar_enemy_damage_.transform.localScale = this.bar_enemy_.transform.localScale;
    }

    /// <summary>味方へスコア加算</summary>
    public void AddFriendScore(int _score, int _advantage, GameObject _field)
    {
        CmpWarScene sceneScript = GameObject.Find("SceneScript").GetComponent<CmpWarScene>();

        this.enemy_score_ -= _score;

        // The speed covers this hit plus any drain still pending, spread over 100 frames. A
        // 50-point hit with nothing pending drains 0.5 per frame.
        speed_ = (_score + (prev_socre_ - score_))/RED_BAR_DOWN_SPEED;

        if (sceneScript.isFever())
        {
            // During fever the score still drops, but no friend hit is counted.
            return;
        }

        hit_friend_.AddCount(_advantage, _field);
    }

    /// <summary>ゲーム終了判定</summary>
    public bool IsGameset()
    {
        return enemy_score_ <= 0;
    }
    
    /// <summary>大王手判定</summary>
    public bool IsGreatVictory()
    {
        return enemy_score_ <= 0;
    }

    /// <summary>勝利条件達成判定</summary>
    public bool IsWin()
    {
        if (GetResult() == CmpWarScene.VICTORY_TYPE.VICTORY || GetResult() == CmpWarScene.VICTORY_TYPE.GREAT_VICTORY || GetResult() == CmpWarScene.VICTORY_TYPE.NARROW_VICTORY)
        {
            return true;
        }
        return false;
    }

    /// <summary>結果を判定</summary>
    public CmpWarScene.VICTORY_TYPE GetResult()
    {
        // With a full score of 1000, a remainder of 0 or less is a great victory, 1 to 250 is a
        // victory, above 250 up to 500 is a narrow victory, and more than 500 is a loss.
        CmpWarScene.VICTORY_TYPE type = CmpWarScene.VICTORY_TYPE.LOSE;

        if (enemy_score_ <= 0)
        {
            type = CmpWarScene.VICTORY_TYPE.GREAT_VICTORY;
        }
        else if (enemy_score_ > 0 && enemy_score_ <= default_score_enemy_ * PERCENTAGE_VICTORY)
        {
            type = CmpWarScene.VICTORY_TYPE.VICTORY;
        }
        else if (enemy_score_ > default_score_enemy_ * PERCENTAGE_VICTORY && enemy_score_ <= default_score_enemy_ * PERCENTAGE_NARROW_VICTORY)
        {
            type = CmpWarScene.VICTORY_TYPE.NARROW_VICTORY;
        }
        else
        {
            type = CmpWarScene.VICTORY_TYPE.LOSE;
        }
        return type;
    }

    /// <summary>味方へのヒット数取得</summary>
    public int GetHitCountFriend()
    {
        return this.hit_friend_.GetCount();
    }

    /// <summary>スコアの減算終了</summary>
    public void StartDamageEffect()
    {
        // Commits the pending damage to the main bar. The red bar keeps the old value and drains
        // in Update.
        if (this.score_ != this.enemy_score_)
        {
            this.score_ = this.enemy_score_;
            UpdateBar();
        }
    }

    public void ComboTimePause()
    {
        hit_friend_.Pause();
    }

    public void comboTimeResume()
    {
        hit_friend_.Resume();
    }
}
