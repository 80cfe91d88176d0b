/*
 * Loads and lists the fitments the player can spend on ability learning, and handles choosing one.
 * The load starts only when the base scene calls startEndedDelegate_ after the icon atlas is
 * ready, because each entry needs that atlas. _LoadFitmentsData destroys the old entries, fetches
 * the fitments, keeps those with a positive volume and eatType_ 1, and adds one entry per match.
 * On a server error it offers a retry. A tap chooses an unlocked fitment, and confirming fetches
 * the player's material power and passes both to the execution window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAbilityLearningFitmentSceneMain : MonoBehaviour
{
    //----------------------------------------------------------
    //  メンバー変数
    //----------------------------------------------------------
    List<CmpAbilityLearningFitmentItem> allFitmentlItem_;
    CmpAbilityLearningFitmentItem selectFitment_;
    CmpAbilityLearningBaseSceneMain cmpBaseMain_;


    //----------------------------------------------------------
    // メンバー関数
    //----------------------------------------------------------

     public void Awake()
     {
         cmpBaseMain_ = GetComponent<CmpAbilityLearningBaseSceneMain>();
        // Set in Awake so it is in place before the base scene's atlas callback runs; the list is
        // created here, so no load runs before the atlas is ready.
        cmpBaseMain_.startEndedDelegate_ = delegate ()
        {
            CmpTouchManager.SetTouchable(true);
            allFitmentlItem_ = new List<CmpAbilityLearningFitmentItem>();
            StartCoroutine(_LoadFitmentsData());
        };
     }

     public void OnDestroy()
     {
         if (allFitmentlItem_ != null)
         {
             allFitmentlItem_.Clear();
             allFitmentlItem_ = null;
         }
     }

     public void Start()
     {
     }

    //--------------------------------------------------------------------------
    //--------データロード用----------------------------
    //--------------------------------------------------------------------------
    public delegate void LoadEnd();
    private IEnumerator _LoadFitmentsData()
    {
        // Runs the full load with the loading dialog and an empty finish callback.
        yield return StartCoroutine(_LoadFitmentsData(delegate () { }, true));
    }
     public IEnumerator _LoadFitmentsData(LoadEnd _load, bool _loading)
     {
         if (_loading) cmpBaseMain_.BaseShowLoadingDialog();
         yield return 0;


         bool isConnectFin = false;
         bool error = false;

         //魔装を外してあるリストのギミック破棄
         //for Eh構造に簡易的に対応
         UIGrid grid = cmpBaseMain_.objScrollView_.GetComponentInChildren<UIGrid>();

         // Old entries are destroyed and the list cleared before the request, so a reload does not
         // leave duplicates.
         int mgcLen = allFitmentlItem_.Count;
         for (int i = 0; i < mgcLen; i++) Destroy(allFitmentlItem_[i].gameObject);
         allFitmentlItem_.Clear();

         yield return 0;

         //process
         Singleton<API.Connector>.instance.GetFitments((API.Response _res) =>
         {
             //successed
             if (_res.isSuccess())
             {
                 AllInOneFitmentData[] datas = AllInOneFitmentData.Parse(_res.ReadFitments(true));

                 //魔装を外しているリスト構築
                 //for Eh構造に簡易的な対応
                 ArrayList openFitment = new ArrayList();
                 for (int i = 0; i < datas.Length; i++)
                 {
                     // Example: an item with volume_ 3 and eatType_ 1 is listed, while volume_ 0
                     // or any other eatType_ is skipped.
                     if (datas[i].volume_ > 0 && datas[i].master_.eatType_ == 1)
                     {
                         openFitment.Add(datas[i]);
                     }
                 }

                 //for Eh構造のデータを反映
                 AllInOneFitmentData[] calcDatas = CommonUtility.ListToArray<AllInOneFitmentData>(openFitment);

                 if (calcDatas != null && calcDatas.Length > 0)
                 {
                     int len = calcDatas.Length;
                     for (int i = 0; i < len; i++)
                     {
                         GameObject obj = NGUITools.AddChild(grid.gameObject, cmpBaseMain_.preItem_);
                         CmpAbilityLearningFitmentItem item = obj.GetComponent<CmpAbilityLearningFitmentItem>();
                         item.SetData(calcDatas[i], cmpBaseMain_.materialAtlas);
                         allFitmentlItem_.Add(item);
                     }
                 }
                 else
                 {
                     // When nothing matches, the empty-list object is shown in place of entries.
                     cmpBaseMain_.objNull_.SetActive(true);
                 }

                 grid.Reposition();

                 openFitment.Clear();
                 openFitment = null;

                 isConnectFin = true;
             }
             //error
             else
             {
                 // Set even on error so the wait loop below ends; the error flag then stops this
                 // run before _load.
                 isConnectFin = true;
                 error = true;
                 Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate (Dialog.DialogButtonType _type)
                 {
                     if (_type == Dialog.DialogButtonType.Positive)
                     {
                         // The retry starts a new run with the same arguments; this run has
                         // already ended at the error check.
                         StartCoroutine(_LoadFitmentsData(_load, _loading));
                     }
                 }, false);
             }
         });

         //wait process
         while (!isConnectFin)
         {
             yield return 0;
         }
         
         //connect error
         if (error) yield break;
         yield return 0;

         //data reflection
         //dialog dismiss, recursive
         if (_loading) cmpBaseMain_.DismissLoadingDialgog();
         _load();
     }
    
     public void Update()
     {
     }
     
 //--------------------------------------------------------------------------
 //-------素材の選択---------------------------------
 //--------------------------------------------------------------------------
    public void SetSelectFitment(CmpAbilityLearningFitmentItem _item)
     {
         // Locked items are never selected; they only play the close sound. Choosing another item
         // hides the earlier item's "Select" child.
         if (!_item.data.lock_)
         {
             if (selectFitment_ != null) selectFitment_.transform.FindChild("Select").gameObject.SetActive(false);
             selectFitment_ = _item;
             _item.transform.FindChild("Select").gameObject.SetActive(true);
             Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.SELECT), 1.0f);
         }
         else
         {
             Singleton<SoundManager>.instance.Play(SoundType.SE, CmpSEButton.GetSeName(ButtonSeType.CLOSE), 1.0f);
         }
     }

     //--------------------------------------------------------------------------
     //-------素材の選択を確定---------------------------------
     //--------------------------------------------------------------------------
     public void TapSelectEnd()
     {
         // Confirming needs a selection that still has volume and is unlocked; otherwise nothing
         // happens.
         if (selectFitment_ != null && selectFitment_.data.volume_ > 0 && !selectFitment_.data.lock_)
         {
            StartCoroutine(cmpBaseMain_._GetPlayerMaterialPower(delegate (Dictionary<int, int> _power)
            {
                // The execution window gets the selected data, this scene's base, the material
                // power map with missing materials filled as 0, the item's count label and the
                // shared atlas.
                cmpBaseMain_.objExeWindow_.SetData(selectFitment_.data, cmpBaseMain_, _power, selectFitment_.value_,cmpBaseMain_.materialAtlas);
            }));
        }
    }




//------------------------------------------------------------
//--------下位に表示されているwindow-------
//------------------------------------------------------------

    public CmpAbilityLearningFitmentItem GetFitmentItem(int _id)
    {
        // Linear search by master id; returns the first match, or null when no entry has that id.
        CmpAbilityLearningFitmentItem obj = null;
        int count = allFitmentlItem_.Count;
        for (int i = 0; i < count; i++)
        {
            if (allFitmentlItem_[i].data.master_.id_ == _id)
            {
                return allFitmentlItem_[i];
            }
        }
        return obj;
    }

    public void TapBackButton()
    {
        Singleton<FadeManager>.instance.LoadLevel("AbilityTopScene");
    }

    public void TapChangeButton()
    {
        Singleton<FadeManager>.instance.LoadLevel("AbilityLearningScene");
    }

}
