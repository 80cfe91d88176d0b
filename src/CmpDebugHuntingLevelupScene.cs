/*
 * Runs a debug loop of hunting API calls against the server. OnStart chains coroutines in this
 * order: fetch a mercenary, start a hunt, clear waves 0 and 1, clear the area, end the hunt, then
 * go back to the start. Each step waits one frame, calls the Connector, and starts the next
 * coroutine from that call's response callback. The loop repeats until some call fails or the
 * stamina check rejects a start. Each step writes its progress to TraceLogQue. OnHuntClear sends a
 * separate retreat (escape) request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using API;

public class CmpDebugHuntingLevelupScene : CmpBaseScene {
    /// <summary>
    /// Only UserRandom is ever assigned, in StartAPI_user.
    /// </summary>
    public enum State {
        Idle,
        UserRandom,
    }
    // ====================================== variable
    private State state_;
    /// <summary>
    /// Counts the hunt cycles since OnStart reset it. It goes up once per pass through StartAPI.
    /// </summary>
    private int count_;
    private int waveCount_;
    /// <summary>
    /// Holds the id of the first mercenary in the fetched list, which StartAPI_hunt passes to
    /// StartHunting.
    /// </summary>
    private int friendId_;

    // ====================================== monobehaviour

    public override void _OnDestroy()
    {
    }

    public override void _Awake()
    {
    }

    public override void _Start()
    {
    }

    public override void _Update()
    {
    }

    // ====================================== event
    public void OnHuntClear()
    {
        StartCoroutine(EscapeAPI());
    }

    /// <summary>
    /// Logs the retreat, shows the loading dialog, and dismisses it when the server replies,
    /// whatever the result.
    /// </summary>
    IEnumerator EscapeAPI() {
        Singleton<TraceLogQue>.instance.SendMessage("撤退API 実行");
        yield return 0;

        ShowLoadingDialog();
        yield return 0;

        Singleton<Connector>.instance.Test_EscapeHunting((response) => {
            DismissLoadingDialgog(null);
        });
    }

    public void OnStart() {
        this.count_ = 0;
        // The loading dialog is shown once here. In the shown code it is dismissed only on the
        // failure and stop paths, so it stays up while the loop succeeds.
        ShowLoadingDialog();
        StartCoroutine(StartAPI());
    }

    public void OnClose() {
        Singleton<FadeManager>.instance.LoadLevel("DebugScene");
    }

    // ====================================== local
    IEnumerator StartAPI() {
        yield return 0;
        ++this.count_;
        Singleton<TraceLogQue>.instance.SendMessage("---- 狩りを開始 [" + this.count_ + "] ----");
        StartCoroutine(StartAPI_user());
    }
    
    IEnumerator StartAPI_user() {
        yield return 0;
        this.state_ = State.UserRandom;
        Singleton<Connector>.instance.GetMercenaryList((_res) => {
            // レスポンスコードの確認
            if(_res.isSuccess() == true) {
                var instance = MercenaryData.GetInstance();
                instance.Parse(_res.json_);
                // Takes the first entry of the parsed mercenary list.
                var item = instance.mercenaryList_[0];
                this.friendId_ = item.id_;
                Singleton<TraceLogQue>.instance.SendMessage("フレンド取得 OK!");
                StartCoroutine(StartAPI_hunt());
            }
            else {
                DismissLoadingDialgog(null);
                // Choosing the Positive button on the error dialog retries the mercenary fetch.
                // Any other choice only logs and ends the loop.
                Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (_type) => {
                    if (_type == Dialog.DialogButtonType.Positive) {
                        StartCoroutine(StartAPI_user());
                    } else {
                        Singleton<TraceLogQue>.instance.SendMessage("Error!");
                    }
                }, true);
            }
        });
    }

    IEnumerator StartAPI_hunt() {
        yield return 0;

        Singleton<Connector>.instance.StartHunting((response) => {
            if (response.isSuccess()) {
                Singleton<TraceLogQue>.instance.SendMessage("開始API OK!");
                this.waveCount_ = 0;
                StartCoroutine(StartAPI_wave(this.waveCount_));
            } else if (response.resultInfo_.err_code_ == (int)ErrorCode.ERR_HUNT_NOT_ENOUGH_STAMINA) {
                DismissLoadingDialgog(null);
                Singleton<TraceLogQue>.instance.SendMessage("スタミナ不足!");
            } else if (response.resultInfo_.err_code_ == 5001) {
                DismissLoadingDialgog(null);
                StartCoroutine(EscapeAPI());
            } else {
                DismissLoadingDialgog(null);
                // On a retry, the loop restarts from the mercenary fetch rather than from the hunt
                // start.
                Singleton<Connector>.instance.LaunchError(response, GameObject.Find("UI Root"), (_type) => {
                    if (_type == Dialog.DialogButtonType.Positive) {
                        StartCoroutine(StartAPI_user());
                    } else {
                        Singleton<TraceLogQue>.instance.SendMessage("Error!");
                    }
                }, true);
            }
        }, 1000, 10000, this.friendId_, 0, 0);
    }

    /// <summary>
    /// The chain starts with wave 0. After wave 0 succeeds it sends wave 1, and after wave 1
    /// succeeds it calls StartAPI_area(2).
    /// </summary>
    IEnumerator StartAPI_wave(int _wave) {
        yield return 0;
        Singleton<Connector>.instance.EndHuntingWave((response) => {
            if (response.isSuccess()) {
                Singleton<TraceLogQue>.instance.SendMessage("ウェーブクリアAPI wave=" + _wave);
                if (_wave == 1) {
                    StartCoroutine(StartAPI_area(_wave + 1));
                } else {
                    StartCoroutine(StartAPI_wave(_wave + 1));
                }
            } else {
                DismissLoadingDialgog(null);
                Singleton<TraceLogQue>.instance.SendMessage("Error!");
            }
        }, _wave, null, null, 0, 100, string.Empty, string.Empty);
    }

    IEnumerator StartAPI_area(int _wave) {
        yield return 0;
        Singleton<Connector>.instance.EndHuntingArea((response) => {
            if (response.isSuccess()) {
                Singleton<TraceLogQue>.instance.SendMessage("エリアクリアAPI wave=" + _wave);
                StartCoroutine(ClearAPI());
            } else {
                DismissLoadingDialgog(null);
                Singleton<TraceLogQue>.instance.SendMessage("Error!");
            }
        }, _wave, null, null, 0, 100);
    }

    /// <summary>
    /// A successful end of the hunt restarts StartAPI, which adds one to count_ and begins a new
    /// cycle.
    /// </summary>
    IEnumerator ClearAPI() {
        yield return 0;

        Singleton<Connector>.instance.EndHunting((response) => {
            if (response.isSuccess()) {
                Singleton<TraceLogQue>.instance.SendMessage("狩り終了");
                StartCoroutine(StartAPI());
            } else {
                DismissLoadingDialgog(null);
                Singleton<TraceLogQue>.instance.SendMessage("Error!");
            }
        }, false);
    }
}
