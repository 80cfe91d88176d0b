/*
 * Sends a single server debug operation. A dropdown picks the request type, an input field gives
 * the number, and Send calls Connector.DebugOperation and writes the result to an on-screen log.
 * isConnection_ blocks further sends until the response callback clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using API;

public class CmpDebugOperationScene : CmpBaseScene {
    /// <summary>
    /// The values run from 0 to 12 in the same order as the labels in requestTypes_.
    /// </summary>
    public enum RequestType
    {
        Stamina = 0,
        FriendPoint,
        Food,
        Gold,
        FreeSpiritStone,
        SpritStone,
        AddUnit,
        ClearHuntingStage,
        ClearUserMission,
        ClearUserPresent,
        ClearUserMaterial,
        ClearUserFitment,
        ClearUserAbilityAndMaterialPower,
    }

    [SerializeField]
    Dropdown typeListMenu_;
    [SerializeField]
    InputField numInputField_;
    [SerializeField]
    Text logText_;

    List<string> requestTypes_;
    bool isConnection_;
    int selectedType_;

    // ====================================== monobehaviour

	public override void _Awake () {

	}
	
	public override void _Start () {
        isConnection_ = false;

        requestTypes_ = new List<string>() {
            "スタミナ",
            "友軍ポイント",
            "食料",
            "ゴルド",
            "精霊石（無料）",
            "精霊石（有料）",
            "ユニット付与",
            "狩りステージ/エリア状態クリア",
            "ユーザミッション状態のクリア",
            "ユーザプレゼントのクリア",
            "ユーザ素材のクリア",
            "ユーザ装備品のクリア",
            "ユーザアビリティと素材パワーのクリア",
        };

        int num = requestTypes_.Count;
        for (int i = 0; i < num; i++) {
            // Options are added after any options the dropdown already has.
            typeListMenu_.options.Add(new Dropdown.OptionData(requestTypes_[i]));
        }
        // Starts at 0 to match the first label, because onValueChanged fires only when the
        // selection changes.
        selectedType_ = 0;
        typeListMenu_.onValueChanged.AddListener(SelectType);

        ResetLog();
	}

	public override void _Update () {

	}

    // 破棄する
    public override void _OnDestroy()
    {
    }

    // ====================================== event

    public void SelectType (int _num) {
        selectedType_ = _num;
    }

    /**
     * もどるボタン押下
     */
    public void OnTapButtonBack()
    {
        Application.LoadLevel("DebugScene");
    }

    /**
     * 送信ボタン押下
     */
    public void OnTapButtonSend()
    {
        if (isConnection_) {
            return;
        }

        ResetLog();

        string numText = numInputField_.text;
        // An empty field sends 0. Text that is not a number throws here, before isConnection_ is
        // set.
        int inputedNum = int.Parse((string.IsNullOrEmpty(numText)) ? "0" : numText);
        // The server type is one-based. Dropdown index 0 (stamina) is sent as 1, and sendType-1
        // finds its label again.
        int sendType = selectedType_ + 1;

        AddLog("送信 type:" + sendType + "(" + requestTypes_[sendType - 1] + ") value:" + inputedNum);
        AddLog("通信開始");

        isConnection_ = true;

        Singleton<Connector>.instance.DebugOperation((res) => {

            if (res.isSuccess()) {
                AddLog("通信成功");
            }
            else {
                AddLog("通信失敗");
            }

            // Cleared on both success and failure, so another send becomes possible.
            isConnection_ = false;

        }, sendType, inputedNum);
    }

    private void AddLog(string _text)
    {
        logText_.text += _text + "\n";
    }

    private void ResetLog()
    {
        logText_.text = string.Empty;
    }
}
