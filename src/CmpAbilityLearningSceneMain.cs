/*
 * Runs the material list of the ability learning screen and its optional tutorial. When the base
 * scene reports that its start has ended, Awake's callback enables touch, decides whether the
 * tutorial applies, and loads the player's materials from the server into a scroll grid, retrying
 * on error. Taps select one material item at a time and hand it to the base scene's execution
 * window. In tutorial mode a step enum moves through adventure scenarios, pointer hints and button
 * locks. Each step is advanced by a tap, an adventure's end or an execution-window callback, until
 * the base scene is told to move on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAbilityLearningSceneMain : MonoBehaviour
{
	public delegate void LoadEnd();

	public CmpFooterMenu cmpFooter_ = null;

	/// <summary>
	/// Created only in the start-ended callback; every method that walks it relies on that callback
	/// having run.
	/// </summary>
	private List<CmpMaterialItem> allMaterialItem_ = null;

	private CmpMaterialItem selectMaterial_ = null;

	public GameObject objTutorial_ = null;		// チュートリアルの指先。
	private GameObject objTutorial_select_ = null;
	private GameObject objTutorial_enter_ = null;

	private UIDragScrollView dragScrollView_ = null;

	private BoxCollider fitmentChangeButton_ = null;

	private BoxCollider enterButton_ = null;

	private bool tutorialFlag_ = false;

	private TutorialScene tutorialScene_ = TutorialScene.Scenario0;

	private CmpMaterialItem tutorialMateriaItem_ = null;

	private CmpAbilityLearningBaseSceneMain cmpBaseMain_ = null;

	/// <summary>
	/// Steps are advanced with ++, so the declaration order is the tutorial order.
	/// </summary>
	private enum TutorialScene
	{
		Scenario0,
		MaterialTap,
		EnterTap,

		Scenario1,
		PlusTap,
		CostTap,
		Learning,

		Scenario2,

		End,
	}


	/// <summary>
	/// Index in the filtered list of the item that becomes the tutorial's target material.
	/// </summary>
	public static readonly int tutorial_selectItemIndex = 0;

	public static readonly int tutorial_setFormationPos = 5;

	// 初期化
	public void Awake()
	{
		cmpBaseMain_ = base.GetComponent<CmpAbilityLearningBaseSceneMain>();
		// Runs once the base scene's start finishes; nothing loads here before that.
		cmpBaseMain_.startEndedDelegate_ = delegate()
		{
			CmpTouchManager.SetTouchable(true);

			// 配列作成
			allMaterialItem_ = new List<CmpMaterialItem>();

			// Tutorial mode applies only while the player is in the tutorial at State_7.
			if (Singleton<UserDataManager>.instance.IsTutorial() == true && Singleton<UserDataManager>.instance.tutorial.State == TutorialState.State_7)
			{
				tutorialFlag_ = true;
			}

			StartCoroutine(_LoadMaterialData());
		};
	}

	// 終了
	public void OnDestroy()
	{
		// Drops only the list of item references; the item objects are not destroyed here.
		if (allMaterialItem_ != null)
		{
			allMaterialItem_.Clear();
			allMaterialItem_ = null;
		}
	}

	// Use this for initialization
	public void Start()
	{

	}

	// 素材データ読み込み
	private IEnumerator _LoadMaterialData()
	{
		// Loads with the loading dialog and starts the tutorial afterwards if the flag was set.
		yield return StartCoroutine(_LoadMaterialData(delegate()
				{
					if (tutorialFlag_ == true)
					{
						StartTutorial();
					}
				}, true));
	}

	// 素材データ読み込み
	public IEnumerator _LoadMaterialData(LoadEnd _load, bool _loading)
	{
		// ローディングダイアログ
		if (_loading)
		{
			cmpBaseMain_.ShowLoadingDialog();
		}

		// Waits a frame after showing the dialog, and again after destroying the old items, before
		// requesting data.
		yield return null;

		UIGrid grid = cmpBaseMain_.objScrollView_.GetComponentInChildren<UIGrid>();

		// Destroys the items built earlier so that a reload replaces the list instead of adding to
		// it.
		for (int i = 0; i < allMaterialItem_.Count; i++)
		{
			GameObject.Destroy(allMaterialItem_[i].gameObject);
		}

		allMaterialItem_.Clear();

		yield return null;

		Singleton<API.Connector>.instance.GetMaterials(delegate(API.Response _res)
			{
				// ダイアログ消去
				cmpBaseMain_.DismissLoadingDialgog(null);

				// 成功
				if (_res.isSuccess() == true)
				{
					AllInOneMaterialData[] allData = AllInOneMaterialData.Parse(_res.ReadMaterials(true));

					System.Collections.ArrayList array = new System.Collections.ArrayList();

					// Only materials with a positive volume are listed; an entry whose check
					// throws is skipped silently.
					for (int i = 0; i < allData.Length; i++)
					{
						try
						{
							if (allData[i].volume_ > 0)
							{
								array.Add(allData[i]);
							}
						}
						catch
						{
						}
					}

					AllInOneMaterialData[] convertAllData = CommonUtility.ListToArray<AllInOneMaterialData>(array);

					if (convertAllData != null && convertAllData.Length > 0)
					{
						// スクロールの下地を生成
						for (int i = 0; i < convertAllData.Length; i++)
						{
							GameObject obj = NGUITools.AddChild(grid.gameObject, cmpBaseMain_.preItem_);

							var script = obj.GetComponent<CmpMaterialItem>();

							script.SetData(convertAllData[i], cmpBaseMain_.materialAtlas);

							// The first listed item is remembered as the tutorial target, even
							// outside tutorial mode.
							if (i == tutorial_selectItemIndex)
							{
								tutorialMateriaItem_ = script;
							}

							if (tutorialFlag_ == true)
							{
								// In tutorial mode items don't drag the scroll view, which keeps
								// the target under the pointer.
								script.dragScrollView_.scrollView = null;
							}

							allMaterialItem_.Add(script); // 配列に足す
						}
					}
					else	// 強化素材なし
					{
						// 強化素材なしテキスト表示
						cmpBaseMain_.objNull_.SetActive(true);
					}

					grid.Reposition();

					array.Clear();
					array = null;

					// コールバック
					if (_load != null)
					{
						_load();
					}
				}
				// 失敗
				else
				{
					// On error, the dialog's positive button retries the whole load with the same
					// callback and with the loading dialog.
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type)
						{
							if (_type == Dialog.DialogButtonType.Positive)
							{
								StartCoroutine(_LoadMaterialData(_load, true));	// リトライ
							}
						});
				}
			});
	}



	public void Update()
	{

	}
	
	// 選んだ時
	public void SetSelectMaterial(CmpMaterialItem _item)
	{
		if (_item.IsLock() == true)
		{
			return;
		}

		// Outside the tutorial any unlocked item can be picked; inside it, only an item with the
		// target's material id is accepted, and only at the MaterialTap step.
		if (tutorialFlag_ == false || (tutorialFlag_ == true && tutorialScene_ == TutorialScene.MaterialTap && _item.materialData.master_.id_ == tutorialMateriaItem_.materialData.master_.id_))
		{
			if (selectMaterial_ != null)
			{
				// Marks the selection by sprite name: the previous choice goes back to the normal
				// frame before the new one gets the selected frame.
				selectMaterial_.GetComponent<UISprite>().spriteName = "upb_window_black3";
			}

			selectMaterial_ = _item;
			_item.GetComponent<UISprite>().spriteName = "av_frame_001";

			if (tutorialFlag_ == true)
			{
				// Removing the collider stops the target from being tapped again after the step
				// advances.
				_item.GetComponent<BoxCollider>().Destroy();

				tutorialScene_++;
				SetTutorialScene();
			}
		}
	}


	//--------------------------------------------------------------------チュートリアル用-----------------------

	// 強化素材画面スタート
	public void StartTutorial()
	{
		tutorialFlag_ = true;

		// Needs the tutorial target item, so at least one material must have loaded; the other
		// objects are found by their hierarchy paths.
		objTutorial_select_ = objTutorial_.transform.FindChild("Select").gameObject;
		objTutorial_enter_ = objTutorial_.transform.FindChild("Enter").gameObject;

		dragScrollView_ = GameObject.Find("UI Root/MaterialScrollView/draggable").GetComponent<UIDragScrollView>();
		fitmentChangeButton_ = GameObject.Find("UI Root/AbilityLearningPanel/Button/ChangeButton").GetComponent<BoxCollider>();
		enterButton_ = GameObject.Find("UI Root/AbilityLearningPanel/Button/GoUnitStrengthenButton").GetComponent<BoxCollider>();

		objTutorial_select_.transform.position = tutorialMateriaItem_.transform.position;
		tutorialScene_ = TutorialScene.Scenario0;
		SetTutorialScene();
	}

	// シナリオのCallAdv
	private void CreateTutorialAdv()
	{
		// Scenario0 keeps the default ID; the other two scenario steps override it.
		string advID = "9013";

		if (tutorialScene_ == TutorialScene.Scenario1)
		{
			advID = "9014";
		}

		if (tutorialScene_ == TutorialScene.Scenario2)
		{
			advID = "9015";
		}

		CmpAdventureMain cmpAdv = AdventureCall.CallAdventure(GameObject.Find("UI Root"), advID, cmpBaseMain_);

		// When the adventure ends, the step moves on: Scenario0 to MaterialTap, Scenario1 to
		// PlusTap, Scenario2 to End.
		cmpAdv.endDelegate_ = delegate()
		{
			tutorialScene_++;
			SetTutorialScene();
		};

		
		TraceLogUtility.Log("callAdv");
	}

	// チュートリアルの状態設定
	private void SetTutorialScene()
	{
		switch (tutorialScene_)
		{
			case TutorialScene.Scenario0:
			case TutorialScene.Scenario1:
			case TutorialScene.Scenario2:
				CreateTutorialAdv();
				break;
			// Only the pointer at the target item is active; scrolling, the change button and the
			// enter button are all disabled.
			case TutorialScene.MaterialTap:
				if (tutorialMateriaItem_ != null)
				{
					tutorialMateriaItem_.dragScrollView_.scrollView = null;
				}

				objTutorial_select_.SetActive(true);
				dragScrollView_.enabled = false;

				fitmentChangeButton_.enabled = false;
				enterButton_.enabled = false;
				break;
			case TutorialScene.EnterTap:
				objTutorial_select_.SetActive(false);
				objTutorial_enter_.SetActive(true);

				enterButton_.enabled= true;
				break;
			case TutorialScene.PlusTap:
				objTutorial_.SetActive(false);
				// Hands control to the execution window; each call of this callback advances the
				// step, starting with PlusTap to CostTap.
				cmpBaseMain_.objExeWindow_.SetTutorial(delegate()
						{
							tutorialScene_++;
							SetTutorialScene();
						});
				cmpBaseMain_.objExeWindow_.SetTutorial_enter(false);
				cmpBaseMain_.objExeWindow_.SetTutorial_Select_(true);

				break;
			case TutorialScene.CostTap:
				cmpBaseMain_.objExeWindow_.SetTutorial_enter(true);
				cmpBaseMain_.objExeWindow_.SetTutorial_Select_(false);
				break;
			// Nothing to set up at Learning; the step changes only when something outside this
			// switch increments it.
			case TutorialScene.Learning:

				break;
			case TutorialScene.End:
				cmpBaseMain_.TutorialNextScene();
				break;
		}
	}

	// 選択終了した時に来る
	public void TapSelectEnd()
	{	
		// Does nothing without a selection. The player's material power is fetched first and then
		// fills the execution window; in the tutorial this moves EnterTap on to Scenario1.
		if (selectMaterial_ != null)
		{
			StartCoroutine(cmpBaseMain_._GetPlayerMaterialPower(delegate(Dictionary<int, int> _power)
							{
								cmpBaseMain_.objExeWindow_.SetData(selectMaterial_, cmpBaseMain_, _power, selectMaterial_.value_, cmpBaseMain_.materialAtlas);

								if (tutorialFlag_ == true)
								{
									tutorialScene_++;
									SetTutorialScene();
								}

							}));
		}
	}

	/// <summary>
	/// IDからCmpMaterialItemを返す。
	/// </summary>
	/// <returns>CmpMaterialItem</returns>
	/// <param name="_id">_id.</param>
	public CmpMaterialItem GetMaterialItem(int _id)
	{
		// Linear search by master id: the first match wins, and null means no item has that id.
		CmpMaterialItem item = null;

		for (int i = 0; i < allMaterialItem_.Count; i++)
		{
			if (allMaterialItem_[i].materialData.master_.id_ == _id)
			{
				return allMaterialItem_[i];
			}
		}

		return item;
	}

	//--------------------------------------------------------------------ボタン--------------------------------

	// 戻るボタンが押されたとき
	// シーン切り替え
	public void TapBackButton()
	{
		// Both buttons leave this screen through the fade manager's scene load.
		Singleton<FadeManager>.instance.LoadLevel("AbilityTopScene");
	}

	// 変更ボタンタップ時
	public void TapChangeButton()
	{
		Singleton<FadeManager>.instance.LoadLevel("AbilityLearningFitmentScene");
	}
}
