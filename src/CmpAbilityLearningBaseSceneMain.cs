/*
 * Base scene for ability learning, which holds the shared UI references and the player's gold. On
 * start it enables touch, shows the gold bar, plays the background music, and shows a loading
 * dialog while the material icon atlas is fetched. Once the atlas arrives, it calls
 * startEndedDelegate_; the fitment scene sets that delegate in its Awake to begin loading its
 * list. It also fetches the player's material power from the server with retry on error, and opens
 * a gold purchase window that refreshes the gold bar after a successful buy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAbilityLearningBaseSceneMain : CmpBaseScene
{
    //----------------------------------------------------------
    //デリゲート
    //----------------------------------------------------------
    public delegate void FinishedDelegate();
    public delegate void Delegate(FinishedDelegate _delegate);
    public delegate IEnumerator ConnectDelegate();

    //----------------------------------------------------------
    //メンバ変数
    //----------------------------------------------------------
    public StartEnded startEndedDelegate_;
    public delegate void StartEnded();
    public CmpHomeStatusBar cmpGoldBar_;
    /// <summary>
    /// Cached copy of the player's gold; SetGold reloads it from UserDataManager and SetMyGold
    /// writes it back.
    /// </summary>
    int myGold_;
    public GameObject objScrollView_;
    public GameObject preItem_;
    public GameObject objNull_;

    public CmpAbilityLearningWindow objExeWindow_;
    public GameObject notTouchPanel_;
    Dialog.DialogItem dialogItem_;
    private UIAtlas materialAtlas_;
    int errorCost_;
    //----------------------------------------------------------
    //関数
    //----------------------------------------------------------
    public override void _Awake()
    {
    }

    public override void _OnDestroy()
    {
        // Drops the atlas reference when the scene is destroyed.
        materialAtlas_ = null;
    }

    public override void _Start()
    {
        TraceLogUtility.Log("Show");
        CmpTouchManager.SetTouchable(true);

        //　初期化処理
        SetGold();
        PlaySceneBGM(1.0f);
        // The loading dialog stays up until the icon atlas callback dismisses it.
        ShowLoadingDialog();

        Singleton<MaterialIconManager>.instance.GetIconAtlas((UIAtlas _atlas) =>
        {
            DismissLoadingDialgog();
            materialAtlas_ = _atlas;
            // The null check lets the scene start even when no listener has been set.
            if (startEndedDelegate_ != null)
            {
                startEndedDelegate_();
            }
        });
    }

    public void BaseShowLoadingDialog()
    {
        ShowLoadingDialog();
    }

    public void SetGold()
    {
        myGold_ = Singleton<UserDataManager>.instance.Gold;
        // The bar is filled from the stored maximum and the current gold.
        cmpGoldBar_.SetData(Singleton<UserDataManager>.instance.MaxGold, myGold_, true);
    }
    
    public override void _Update()
    {
    }

    public delegate void GetedPowerDelegate(Dictionary<int, int> _power);
    public IEnumerator _GetPlayerMaterialPower(GetedPowerDelegate _load)
    {
        // Shown again on every retry, because a retry starts this coroutine again from the top.
        ShowLoadingDialog();
        yield return 0;

        Dictionary<int, int> playerPower = null;
        Singleton<API.Connector>.instance.GetPlayerMaterialPower((API.Response _res) =>
        {
            DismissLoadingDialgog();
            if (_res.isSuccess())
            {
                playerPower = _res.ReadMaterialPowers();

                MasterMaterialData.LoadTable();
                // Any material in the master table that the server did not return is set to 0, so
                // callers can index every known material. Example: table keys {1,2,3} and response
                // {1:5} give {1:5, 2:0, 3:0}.
                foreach (int key in MasterMaterialData.TABLE_POWER.Keys)
                {
                    if (!playerPower.ContainsKey(key)) playerPower[key] = 0;
                }

                _load(playerPower);
            }
            else
            {
                // On failure the error dialog is shown; a positive press starts the whole request
                // again with the same callback, and other buttons drop the request without calling
                // _load.
                Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), (Dialog.DialogButtonType _type) =>
                {
                    if (_type == Dialog.DialogButtonType.Positive)
                    {
                        StartCoroutine(_GetPlayerMaterialPower(_load));
                    }
                }, false);
            }
        });

    }

    public void CreateErrorWindow(int _cost)
    {
        OpenGoldLackWindow(_cost);
    }

    public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
    {
        if (_type == Dialog.DialogButtonType.Positive)
        {
        }
        // Always returns true whatever button was pressed.
        return true;
    }

    public void OnDismissDialog(int _id)
    {
        // Clears the stored dialog only when the dismissed dialog is the stored one and it was
        // closed with the positive button.
        if (dialogItem_ != null && dialogItem_.lastButtonType_ == Dialog.DialogButtonType.Positive && dialogItem_.id_ == _id)
        {
            dialogItem_ = null;
        }
    }

    //--------------------------------------------------------------------
    //お金足りない
    public void OpenGoldLackWindow(int _cost)
    {
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, (GameObject _prefab) =>
        {

            GameObject parent = GameObject.Find("UI Root");
            GameObject obj = NGUITools.AddChild(parent, _prefab);
            StartCoroutine(_OpenGoldLackWindow(obj, _cost));
        });
    }

    private IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost)
    {
        yield return 0;

        CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
        if (cmpGoldLackWindow != null)
        {
            cmpGoldLackWindow.OpenWindow(this, _cost);

            // After a successful buy the gold is reread from UserDataManager so the bar shows the
            // new amount.
            cmpGoldLackWindow.successBuyDelegate_ = delegate ()
            {
                SetGold();
            };
        }
    }

    //----------------------------------------------------
    // お金の処理
    //----------------------------------------------------
    public void SetMyGold(int _value)
    {
        myGold_ = _value;
        // Writes to both the local cache and UserDataManager, then updates the bar; unlike
        // SetGold, the maximum is not set again.
        Singleton<UserDataManager>.instance.Gold = myGold_;

        cmpGoldBar_.UpData(myGold_, false);
    }

    public UIAtlas materialAtlas { get { return materialAtlas_; } }
    public int myGold { get { return myGold_; } }
}
