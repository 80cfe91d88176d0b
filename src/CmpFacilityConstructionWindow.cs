/*
 * Shows a confirmation dialog for building a facility or raising it one level. It fills in the
 * title, the icon, a before/after list of changed parameters, and the gold and material costs
 * taken from the master table for the next level. SetData must run before the buttons are used,
 * because it stores the sprite, mode and item that the purchase callback reuses. The yes-button
 * either calls yes_delegate_ or, when gold is short, opens a gold-shortage window. A successful
 * purchase there calls SetData again without reopening, so the costs and the button state are
 * redrawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpFacilityConstructionWindow : CmpUIWindow {
    /// <summary>
    /// Signature for the caller's yes/no handlers; when no_delegate_ is null, the no-button closes
    /// and destroys this window instead.
    /// </summary>
    public delegate void ButtonDelegate();

    public static readonly string PrefabPath = "Prefabs/Facility/ConstructionWindow";
	
    public ButtonDelegate yes_delegate_ = null;
    public ButtonDelegate no_delegate_ = null;
    public UILabel label_title_;
    public UILabel label_changeDatail_;

    /// <summary>
    /// Kept from the last SetData call so the purchase callback in _OpenGoldLackWindow can rebuild
    /// the window with the same arguments.
    /// </summary>
    private string spriteName_;
    private bool construction_;
    private CmpFacilityItem item_;
    /// <summary>
    /// Set when the gold cost exceeds the user's gold; unlike the material flag, it leaves the
    /// yes-button enabled and redirects the tap to the shortage window.
    /// </summary>
    private bool goldCostOver_ = false;
    private bool materialCostOver_ = false;
    private int goldCost_ = 0;

    protected override void OnDestroy() {
        base.OnDestroy();
        yes_delegate_ = null;
        no_delegate_ = null;
        label_title_ = null;
        label_changeDatail_ = null;
        item_ = null;
    }

    public void SetData(string _spriteName, bool _construction, CmpFacilityItem _item)
    {
        SetData(_spriteName, _construction, _item, true);
    }
    /// <summary>
    /// _isOpen is false when an already open window is redrawn after a purchase.
    /// </summary>
    public void SetData(string _spriteName, bool _construction, CmpFacilityItem _item, bool _isOpen)
    {
        spriteName_ = _spriteName;
        construction_ = _construction;
        item_ = _item;
        // The title is the facility name followed by either a build question or a level-up
        // question naming level_ + 1, so a level 2 facility asks about Lv.3.
        label_title_.text = CmpFacilitySceneMain.GetFacilityName(_item.facilityType) 
            + (_construction ? "を建てますか?" : "をLv." + (_item.facilityData.level_ + 1) + "にレベルアップしますか?");

        windowUISprite_.transform.FindChild("YesButton/Label").GetComponent<UILabel>().text =
            _construction ? "建設する" : "レベルアップする";

        label_changeDatail_.text = CmpFacilitySceneMain.GetFacilityDetailText(_item.facilityType);
        
        // アイコン 変更
        windowUISprite_.transform.FindChild("Img").GetComponent<UISprite>().spriteName = _spriteName;
        GameObject objSprite = windowUISprite_.transform.FindChild("ChangeWindow/Sprite").gameObject;
        // The change-window sprite is hidden for the Smithy and shown for every other type.
        if (_item.facilityType == CmpFacilitySceneMain.FacilityType.Smithy)
        {
            objSprite.SetActive(false);
        }
        else
        {
            objSprite.SetActive(true);
        }
        // パラメータ 変更
        // befor
        //maxFood maxGold maxUnit productionLimit productionVolume
        GameObject objBefor = windowUISprite_.transform.FindChild("ChangeWindow/Befor").gameObject;
        GameObject objAfter = windowUISprite_.transform.FindChild("ChangeWindow/After").gameObject;
        // 建物からと次の値の取るレベル1の時は0にする
        Dictionary<int, MasterFacilityData> dicFacility = MasterFacilityData.GetFacilityTable(CmpFacilitySceneMain.GetFacilityType(_item.facilityType));
        // The table is keyed by level, so an entry for level_ + 1 must exist or the Dictionary
        // indexer throws; at level 0 there is no previous entry, so dataBefor stays null and every
        // before-value is zero.
        MasterFacilityData data = dicFacility[_item.facilityData.level_ + 1];
        MasterFacilityData dataBefor = null;
        if (_item.facilityData.level_ != 0)
        {
            dataBefor = dicFacility[_item.facilityData.level_];
        }
        // Index order is max food, max gold, max units, production limit, production volume; the
        // same index picks the icon or label in SetFacilityUseNumItem.
        int[] nowValue = { data.maxFood_, data.maxGold_, data.maxUnit_, data.productionLimit_, data.productionVolume_ };
        int[] befValue = null;
        if (_item.facilityData.level_ != 0)
        {
            // The first three before-values are zero, so any non-zero addition at the next level
            // produces a row; their displayed before-values come from the user's current totals
            // below.
            befValue = new int[] { 0, 0, 0, dataBefor.productionLimit_, dataBefor.productionVolume_ };
        }
        else
        {
            befValue = new int[] { 0, 0, 0, 0, 0 };
        }
        // Counts the parameters whose value changes; each of them gets one row in each column.
        int countNum = 0;
        for (int i = 0; i < nowValue.Length; ++i)
        {
            if (nowValue[i] != befValue[i])
            {
                countNum += 1;
            }
        }
        // 初期位置 奇数と偶数は位置を変える 
        bool iop = countNum % 2 == 0 ? true : false;

        int countNum2 = 0;
        for (int i = 0; i < nowValue.Length; ++i)
        {
            if (nowValue[i] != befValue[i])
            { 
                // Y 位置 計算
                bool oddAndEven = countNum2 % 2 == 0 ? true : false;
                // Rows alternate around the centre: countNum2 values 0, 1, 2, 3, 4 give Y 0, 50,
                // -50, 100, -100, with integer division before the multiply. Two rows with the
                // even shift land at -25 and 25.
                float posY = oddAndEven ? countNum2 / 2 * -50f : ((countNum2 + 1) / 2 * 50f);

                // 初期 現在値
                GameObject obj1 = NGUITools.AddChild(objBefor, Singleton<ResourceLoader>.instance.LoadPrefab(CmpFacilityUseNumItem.PrefabPath));
                CmpFacilityUseNumItem cmpObj1 = obj1.GetComponent<CmpFacilityUseNumItem>();
                // Production limit (index 3) keeps the current level's value, while indices 0–2
                // are replaced with the user's current maxima.
                int iconNum = befValue[i];
                // 仮で初期値に現在値を入れる
                if (i == 0)
                {
                    iconNum = Singleton<UserDataManager>.instance.MaxFood;
                }
                else if (i == 1)
                {
                    iconNum = Singleton<UserDataManager>.instance.MaxGold;
                }
                else if (i == 2)
                {
                    iconNum = Singleton<UserDataManager>.instance.MaxUnit;
                }
                else if (i == 4)
                {
                    // A Lumber facility at level 0 shows a production-volume before-value of 100.
                    if (_item.facilityData.level_ == 0 && _item.facilityType == CmpFacilitySceneMain.FacilityType.Lumber)
                    {
                        iconNum = 100;
                    }
                }
                SetFacilityUseNumItem(_item.facilityType, cmpObj1, i, iconNum);
                Vector3 localPos = obj1.transform.localPosition;
                localPos.y = posY + (iop ? -25f : 0);
                obj1.transform.localPosition = localPos;

                // 次の条件 変化値
                GameObject obj2 = NGUITools.AddChild(objAfter, Singleton<ResourceLoader>.instance.LoadPrefab(CmpFacilityUseNumItem.PrefabPath));
                CmpFacilityUseNumItem cmpObj2 = obj2.GetComponent<CmpFacilityUseNumItem>();
                // The after-row reuses the before-row's position so both columns line up.
                obj2.transform.localPosition = localPos;

                // 仮で初期値に現在値を入れる
                SetFacilityUseNumItem(_item.facilityType, cmpObj2, i, nowValue[i] + (i >= 0 && i <= 2 ? iconNum : 0));

                countNum2 += 1;
            }
        }

        goldCostOver_ = false;
        materialCostOver_ = false;
        // Re-enabled on every call because an earlier call may have disabled it for missing
        // material.
        windowUISprite_.transform.FindChild("YesButton").GetComponent<BoxCollider>().enabled = true;
        goldCost_ = data.reqMoney_;
        int mateCost = data.reqStuff_;

        string costText = string.Empty;
        // Costs the user cannot cover are wrapped in NGUI colour tags so they show in red.
        if (goldCost_ > Singleton<UserDataManager>.instance.Gold)
        {
            costText = "[ff0000]" + goldCost_ + "[-]";
            goldCostOver_ = true;
        }
        else
        {
            costText = string.Empty + goldCost_;
        }

        string mateCostText = string.Empty;
        if (mateCost > Singleton<UserDataManager>.instance.FacilitySutff) 
        {
            mateCostText = "[ff0000]" + mateCost + "[-]";
            materialCostOver_ = true;
        }
        else
        {
            mateCostText = string.Empty + mateCost;
        }

        windowUISprite_.transform.FindChild("CostWindow/UseGold").GetComponent<UILabel>().text = costText;
        windowUISprite_.transform.FindChild("CostWindow/UseMaterial").GetComponent<UILabel>().text = mateCostText;
        // Short material blocks the yes-button outright, while short gold is handled in
        // TapYesButton.
        if (materialCostOver_)
        {
            SetNotButton();
        }
        // 開く
        if (_isOpen) {
            Open();
        }
    }

    public void SetNotButton()
    {
        windowUISprite_.transform.FindChild("YesButton").GetComponent<BoxCollider>().enabled = false; 
    }

    /// <summary>
    /// With insufficient gold the tap opens the shortage window instead of calling yes_delegate_;
    /// otherwise the success sound plays only when a handler is set.
    /// </summary>
    public void TapYesButton() {
        if (goldCostOver_)
        {
            Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1f);
            OpenGoldLackWindow(goldCost_);
        }
        else
        {
            if (yes_delegate_ != null) {
                yes_delegate_();
                Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.BASE_GRADE_UP), 1f);
            }
        }
    }

    public void TapNoButton() {

        // A supplied no handler takes over closing; otherwise the window closes and its GameObject
        // is destroyed when the close completes.
        if (no_delegate_ != null) {
            no_delegate_();
        }
        else {
            Close();
            closeFinishDelegate_ = delegate(){
                Destroy(gameObject);
            };
        }
    }

    /// <summary>
    /// アイテムの初期化
    /// </summary>
    public void SetFacilityUseNumItem(CmpFacilitySceneMain.FacilityType _facilityType, CmpFacilityUseNumItem _cmpUseNumItem, int _changeType, int _value)
    {
        // Iconタイプ
        string strValue = _value + string.Empty;
        // A null component is ignored. Types 0 and 1 show an atlas icon with the number, types 2–4
        // show a text label, and any other type gets an empty label.
        if (_cmpUseNumItem != null)
        {
            if (_changeType == 0 || _changeType == 1)
            { 
                string _iconType = "icon_";
                if (_changeType == 0) { _iconType += "2"; }
                if (_changeType == 1) { _iconType += "3"; }
                _cmpUseNumItem.SetIconType(_iconType, _value + string.Empty); 
            } else {
                // Textタイプ
                string _text = string.Empty;
                if (_changeType == 2) { _text = "ユニット:"; }
                if (_changeType == 3) { _text = "生産上限:"; }
                if (_changeType == 4)
                {
                    // For Lumber the volume row is shown as a percentage, so a value of 20 is
                    // displayed as "20%".
                    if (_facilityType == CmpFacilitySceneMain.FacilityType.Lumber)
                    {
                        _text = "時間短縮:";
                        strValue = _value + "%";
                    }
                    else
                    {
                        _text = "生産量:";
                    }
                }
                _cmpUseNumItem.SetTextType(_text, strValue + string.Empty); 
            }
        }
    }

    /// <summary>
    /// 魔法石不足ウィンドウ呼び出し
    /// </summary>
    /// <param name="_cost"></param>
    public void OpenGoldLackWindow(int _cost)
    {
        // The prefab loads through a callback, so the shortage window is attached under the UI
        // Root only after loading completes.
        Singleton<ResourceLoader>.instance.LoadPrefab(
        CmpUIGoldLackWindow.PrefabPath, (_prefab) =>
        {
            GameObject uiroot = GameObject.Find("UI Root");
            GameObject mcWindow = NGUITools.AddChild(uiroot, _prefab);
            StartCoroutine(_OpenGoldLackWindow(mcWindow, _cost));
        });
    }
    IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost)
    {
        // Waits one frame after the window is added before reading its component and opening it.
        yield return 0;
        var cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
        if (cmpGoldLackWindow != null)
        {
            cmpGoldLackWindow.OpenWindow(null, _cost);
            cmpGoldLackWindow.closeFinishDelegate_ = () => {
                Destroy(_obj);    
            };
            // After a purchase the dialog is rebuilt from the saved arguments without reopening,
            // so the gold colour and shortage flag reflect the new balance; the scene's status bar
            // is then refreshed.
            cmpGoldLackWindow.successBuyDelegate_ = () => {
                TraceLogUtility.Log("Redraw Facility");
                SetData(this.spriteName_, this.construction_, this.item_, false);

                CmpFacilitySceneMain _cmpFacilityScene = GameObject.Find("RootObject/Script").GetComponent<CmpFacilitySceneMain>();
                _cmpFacilityScene.UpDataStatusBar();
            };
        }
    }
}
