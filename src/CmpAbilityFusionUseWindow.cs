/*
 * Shows a confirmation window for fusing one ability. SetData copies the chosen item's name,
 * attribute and icon into the window's header, lists the required material abilities, prints the
 * gold and food costs, and sets the error text and fusion button from what the player owns. It
 * records in two flags whether gold or food is short. TapFusion reads those flags: it opens a
 * purchase window for the missing currency, or, when neither is short, a final confirmation window
 * that gets the listed material items. TapClose re-enables touch input and destroys the window
 * once it has closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAbilityFusionUseWindow : CmpUIWindow
{
    //----------------------------------------------------------
    // メンバー変数
    //----------------------------------------------------------

    public UISprite sprite_Button_;
    /// <summary>
    /// Collider of the fusion button; SetFusionButton turns it on and off so a gray button cannot
    /// be tapped.
    /// </summary>
    public BoxCollider collider_Button_;

    //----------------------------------------------------------
    // ローカル変数
    //----------------------------------------------------------

    CmpAbilityFusionItem abilitItemData_;

    /// <summary>
    /// Scene controller used for ability icons and for refreshing state after a purchase; when it
    /// was not set through SetBaseScene, it is looked up at "RootObject/Script" just before use.
    /// </summary>
    CmpAbilityFusionSceneMain cmpBase_;

    /// <summary>
    /// Set by SetData only when material checks pass and the cost is above the player's current
    /// amount; TapFusion reads them to pick which purchase window to open.
    /// </summary>
    bool goldShortage_;
    bool foodShortage_;

    //----------------------------------------------------------
    // メンバー関数
    //----------------------------------------------------------

    public static readonly string PrefabPath = "Prefabs/AbilityCustom/FusionUseWindow";

    void Start()
    {
    }

    void Update()
    {
    }

    //--------------------------------------------------------------------------
    //------------Baseが読み込まれてなかったときに設定する------------------
    //--------------------------------------------------------------------------
    public void SetBaseScene(CmpAbilityFusionSceneMain _cmpBase)
    {
        // Call this before SetData when the window is made without the scene; otherwise SetData
        // and the gold purchase path look the scene up themselves.
        cmpBase_ = _cmpBase;
    }
    //--------------------------------------------------------------------------
    //------------データセット----------------------------------------
    //--------------------------------------------------------------------------
    public void SetData(CmpAbilityFusionItem _item)
    {
        abilitItemData_ = _item;

        // Reset on every call, so flags from an earlier item cannot carry over to this one.
        goldShortage_ = false;
        foodShortage_ = false;

        // The header reuses a CmpAbilityFusionItem found by child path; only its name text,
        // attribute sprite and icon are copied from the selected item.
        CmpAbilityFusionItem uiItem = windowUISprite_.transform.FindChild("TopFrame/FusionAbilityItem").GetComponent<CmpAbilityFusionItem>();
        
        uiItem.label_name_.text = _item.label_name_.text;
        uiItem.sprite_att_.spriteName = _item.sprite_att_.spriteName;
        uiItem.sprite_icon_.sprite2D = _item.sprite_icon_.sprite2D;  

        UILabel goldValue = windowUISprite_.transform.FindChild("Cost/GoldValue").GetComponent<UILabel>();
        UILabel foodValue = windowUISprite_.transform.FindChild("Cost/FoodValue").GetComponent<UILabel>();

        // Adding the int to string.Empty turns the cost into its decimal text, e.g. mixCost_ 1500
        // shows "1500".
        goldValue.text = string.Empty + abilitItemData_.abilityData.mixCost_;
        foodValue.text = string.Empty + abilitItemData_.abilityData.mixCostFood_;

        UILabel errorLabel = windowUISprite_.transform.FindChild("Error").GetComponent<UILabel>();

        //素材の獲得の有無
        if (abilitItemData_.mixAbilities != null && abilitItemData_.mixAbilities.Length > 0)
        {
            
            
            // One material entry is added under this grid for each required ability;
            // mixAbilitiesOpen is read at the same index, so it must be at least as long as
            // mixAbilities.
            UIGrid grid = windowUISprite_.transform.FindChild("AbilityScrollBView/Scroll View/Grid").GetComponent<UIGrid>();

            // Counts the required abilities the player already has; fusion is allowed only when
            // this equals the number required.
            int openNum = 0;
            for (int i = 0; i < abilitItemData_.mixAbilities.Length; i++)
            {
                GameObject item = NGUITools.AddChild(grid.gameObject, Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/AbilityCustom/FusionAbilityItem"));
                NGUITools.AdjustDepth(item, 10);
                CmpAbilityFusionItem abilityItem = item.GetComponent<CmpAbilityFusionItem>();
                if (cmpBase_ == null)
                {
                    // Resolved inside the loop because the icon lookup below needs the scene's
                    // icon assets; after the first pass cmpBase_ is no longer null.
                    SetBaseScene(GameObject.Find("RootObject/Script").GetComponent<CmpAbilityFusionSceneMain>());
                }
                // When the scene has no icon assets, the entry gets a null sprite and shows no
                // icon.
                abilityItem.SetData(abilitItemData_.mixAbilities[i], cmpBase_.abilityIconAssets != null ? cmpBase_.abilityIconAssets.GetSprite(abilitItemData_.mixAbilities[i].icon_img_) : null, null, null);

                if (abilitItemData_.mixAbilitiesOpen[i])
                {
                    // Only owned materials get ColorChange(0); unowned ones keep the prefab's
                    // look, which sets the two cases apart in the list.
                    abilityItem.ColorChange(0);
                    openNum++;
                }
                // The entries are for display only, so their colliders are off and tapping them
                // does nothing.
                item.GetComponent<BoxCollider>().enabled = false;
            }

            // Lays out the new children and then returns the scroll view to its start, so the list
            // opens at its first entry.
            grid.Reposition();
            windowUISprite_.transform.FindChild("AbilityScrollBView/Scroll View").GetComponent<UIScrollView>().ResetPosition();

            // Example: 3 materials, 2 owned gives openNum 2 < 3, so fusion is blocked whatever the
            // cost.
            if (openNum < abilitItemData_.mixAbilities.Length)
            {
                //素材足りない処理
                errorLabel.text = "未獲得のアビリティがあるため、合成できません";
                SetFusionButton(false);
            }
            else if(abilitItemData_.abilityData.mixCost_ > Singleton<UserDataManager>.instance.Gold 
                || abilitItemData_.abilityData.mixCostFood_ > Singleton<UserDataManager>.instance.Food)
            {
                //コスト足りない表示
                if (abilitItemData_.abilityData.mixCost_ > Singleton<UserDataManager>.instance.Gold)
                {
                    //お金不足
                    goldShortage_ = true;
                }
                if (abilitItemData_.abilityData.mixCostFood_ > Singleton<UserDataManager>.instance.Food)
                {
                    //食料不足
                    foodShortage_ = true;
                }
                errorLabel.text = "コストが足りないため、合成できません";
                // Both checks came before this line, so at least one flag is true and the button
                // turns red and tappable; tapping it leads TapFusion to a purchase window, not to
                // fusion.
                SetFusionButton(goldShortage_ || foodShortage_);
            }
            else
            {
                // Materials and cost are all met; the error text is cleared and the button keeps
                // the state the prefab or an earlier call left it in.
                errorLabel.text = string.Empty;
            }
        }
        else
        {
            // No material list (null or empty) is handled the same way as unowned materials: an
            // error message and a gray button.
            errorLabel.text = "未獲得のアビリティがあるため、合成できません";
            SetFusionButton(false);
        }

        // The window is filled in before Open, so it appears with its content set.
        Open();
    }

    public void SetFusionButton(bool _flag)
    {
        if (_flag)
        {
            // Red means tappable, gray means blocked; the sprite and the collider always change
            // together.
            sprite_Button_.spriteName = "button_red";
            collider_Button_.enabled = true;
        }
        else
        {
            sprite_Button_.spriteName = "button_gray";
            collider_Button_.enabled = false;
        }
    }

    //----------------------------------------------------------
    // お金不足
    //----------------------------------------------------------
    public void OpenGoldLackWindow(int _cost)
    {
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, (GameObject _prefab) =>
        {
            GameObject parent = GameObject.Find("UI Root");
            GameObject obj = NGUITools.AddChild(parent, _prefab);
            // The purchase window is set up in a coroutine so that one frame can pass after it is
            // added to the UI root.
            StartCoroutine(_OpenGoldLackWindow(obj, _cost));
        });
    }

    private IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost)
    {
        // Waits one frame so Unity has run the new window's Start before OpenWindow sets it up.
        yield return 0;

        CmpUIGoldLackWindow cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
        if (cmpGoldLackWindow != null)
        {
            if (cmpBase_ == null)
            {
                SetBaseScene(GameObject.Find("RootObject/Script").GetComponent<CmpAbilityFusionSceneMain>());
            }
            cmpGoldLackWindow.OpenWindow(cmpBase_, _cost);

            // After a successful purchase the scene state is refreshed and this window is closed,
            // so the player reopens it and SetData checks the costs again.
            cmpGoldLackWindow.successBuyDelegate_ = delegate ()
            {
                cmpBase_.UpDataState();
                TapClose();
            };
        }
    }

    //----------------------------------------------------------
    // みかん不足
    //----------------------------------------------------------
    public void OpenFoodLackWindow(int _cost)
    {
        Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIFoodLackWindow.PrefabPath, (GameObject _prefab) =>
        {
            GameObject parent = GameObject.Find("UI Root");
            GameObject obj = NGUITools.AddChild(parent, _prefab);
            StartCoroutine(_OpenFoodLackWindow(obj, _cost));
        });
    }

    private IEnumerator _OpenFoodLackWindow(GameObject _obj, int _cost)
    {
        yield return 0;

        CmpUIFoodLackWindow cmpFoodLackWindow = _obj.GetComponent<CmpUIFoodLackWindow>();
        if (cmpFoodLackWindow != null)
        {
            // Same flow as the gold path: after a successful purchase the scene refreshes and this
            // window closes.
            cmpFoodLackWindow.OpenWindow(cmpBase_, _cost);
            cmpFoodLackWindow.successBuyDelegate_ = delegate ()
            {
                cmpBase_.UpDataState();
                TapClose();
            };
        }
    }

    //---------------------------------------------------------------
    //--------------------タップ系---------------------------------------
    //---------------------------------------------------------------
    //---------------------------------------------------------------
    //----------------------------------------------------------
    // 合成ボタンをタップ
    //----------------------------------------------------------
    public void TapFusion()
    {
        // Gold is checked first, so when both gold and food are short only the gold purchase
        // window opens; food is offered on a later attempt.
        if (goldShortage_)
        {
            OpenGoldLackWindow(abilitItemData_.abilityData.mixCost_);
        }
        else if (foodShortage_)
        {
            OpenFoodLackWindow(abilitItemData_.abilityData.mixCostFood_);
        }
        else 
        {
		    // Reached only when neither flag is set. The confirmation window gets the item and
		    // every CmpAbilityFusionItem under the material grid, which are the entries made in
		    // SetData.
		    GameObject obj = NGUITools.AddChild(GameObject.Find("UI Root"), Singleton<ResourceLoader>.instance.LoadPrefab(CmpAbilityFusionConfimationWindow.PrefabPath));
            CmpAbilityFusionConfimationWindow cmpConfimationWindow = obj.GetComponent<CmpAbilityFusionConfimationWindow>();
            
            UIGrid grid = windowUISprite_.transform.FindChild("AbilityScrollBView/Scroll View/Grid").GetComponent<UIGrid>();
            cmpConfimationWindow.SetData(abilitItemData_, grid.GetComponentsInChildren<CmpAbilityFusionItem>());
        }
    }


    //----------------------------------------------------------
    // 閉じるボタンをタップ
    //----------------------------------------------------------
    public void TapClose()
    {
        // The callback re-enables touch input and destroys this window's GameObject when it runs;
        // it is assigned before Close() is called.
        closeFinishDelegate_ = delegate ()
        {
            CmpTouchManager.SetTouchable(true);
            Destroy(gameObject);
        };
        Close();
    }
}
