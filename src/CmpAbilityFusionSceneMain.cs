/*
 * Runs the ability fusion scene. _Start caches the grid and the master data, fills the gold and
 * food bars, and starts _Load. _Load fetches the owned abilities and, once, the icon bundle,
 * clears the grid, waits for both, and fills the grid with master abilities the user does not own.
 * _FusionAbility sends the fusion request, subtracts its costs locally, reloads the list and then
 * calls the caller's callback. SearchMyAbility links master ids to the owned records that several
 * of these steps depend on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpAbilityFusionSceneMain : CmpBaseScene, Dialog.DialogCallbackListener
{
	/// <summary>
	/// Completion callback passed to _GetAbilityList and _FusionAbility; each calls it only after
	/// its success path.
	/// </summary>
	public delegate void LoadEnd();

	public GameObject preAbilityItem_;
	public UIScrollView scrollView_;

	public CmpAbilityFusionResultWindow cmpFusionResultWindow_;
	public CmpHomeStatusBar cmpGoldBar_;
	public CmpHomeStatusBar cmpFoodBar_;

	public GameObject obj_none_;

	private UIGrid gridScrollView_;

	/// <summary>
	/// Owned abilities from the last successful server response; while it is null, SearchMyAbility
	/// returns null for every id.
	/// </summary>
	private AllInOnePartyAbilityData[] myAbilityData_;
	private Dictionary<int, MasterPartyAbilityData> masterData_ = null;


	/// <summary>
	/// Loaded once and reused on later reloads. It stays null if the bundle fails to load, and then
	/// cells get a null icon.
	/// </summary>
	private SpriteAsset abilityIconAssets_;

	public override void _Awake ()
	{

	}

	public override void _OnDestroy ()
	{

	}

	public override void _Start ()
	{
		gridScrollView_ = GameObject.Find("UI Root/AbilityScrollView/Scroll View/Grid").GetComponent<UIGrid>();
		masterData_ = MasterPartyAbilityData.Load ();

		cmpGoldBar_.SetData (Singleton<UserDataManager>.instance.MaxGold, Singleton<UserDataManager>.instance.Gold, true);
		cmpFoodBar_.SetData (Singleton<UserDataManager>.instance.MaxFood, Singleton<UserDataManager>.instance.Food, true);

		StartCoroutine (_Load ());
		PlaySceneBGM (1.0f);
	}

	public override void _Update()
	{

	}

	private IEnumerator _Load()
	{
		ShowLoadingDialog ();

		yield return 0;

		// Counts finished steps toward 2: one for the ability list, one for the icon bundle. The
		// bundle step counts even when the load fails, and counts at once when the bundle is
		// already cached.
		int res = 0;

		UpDataState ();

		StartCoroutine(_GetAbilityList (
			delegate() {

				res++;

				if (abilityIconAssets_ == null)
				{
					SpriteAsset.Load (SpriteAsset.BUNDLE.abilityicon, delegate(SpriteAsset _data) {
						if (_data.isSuccess ()) {
							_data.ReadAllSprite ();
							_data.CloseBundle ();
							abilityIconAssets_ = _data;
						}
						res++;
					});
				}
				else
				{
					res++;
				}
			}
		)
		);

		// Old cells are destroyed before the new list is built, so a reload after fusion does not
		// duplicate entries.
		CmpAbilityFusionItem[] items = gridScrollView_.GetComponentsInChildren<CmpAbilityFusionItem>();
		for (int i = 0; i < items.Length;i++ )
		{
			Destroy(items[i].gameObject);
		}

		while(res < 2)
		{
			yield return 0;
		}

		// Passing false selects abilities the user does not own.
		SetScrollViewItem(GetFusionAbilityList(false));

		yield return 0;

		DismissLoadingDialgog(null);

	}

	public IEnumerator _GetAbilityList(LoadEnd _load)
	{
		bool res = false;

		Singleton<API.Connector>.instance.GetAbilities_server(delegate(API.Response _res) {
			if (_res.isSuccess())
			{
				res = true;
				myAbilityData_ = AllInOnePartyAbilityData.Parse(_res.ReadAbilities(true));
			}
			else{

				// On failure a Positive answer starts a fresh _GetAbilityList with the same
				// callback; that new coroutine is the one that calls _load on success.
				Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type) {
					if(_type == Dialog.DialogButtonType.Positive)
						StartCoroutine (_GetAbilityList (_load));
				}
				);

			}
		}
		);

		while(!res)
		{
			yield return 0;
		}

		_load ();
	}

	public IEnumerator _FusionAbility(LoadEnd _load, int _id)
	{
		ShowLoadingDialog ();

		yield return 0;

		// res ends the wait on either outcome; error tells the two outcomes apart afterwards.
		bool res = false;
		bool error = false;

		Singleton<API.Connector>.instance.FusionAbility(
				delegate(API.Response _res)
				{
				if(_res.isSuccess())
				{
						// The local gold and food are reduced by the amounts the server reports.
						// _Load then calls UpDataState, so the bars show the new values.
						Singleton<UserDataManager>.instance.Gold -= _res.json_.GetInt("cost_money");
						Singleton<UserDataManager>.instance.Food -= _res.json_.GetInt("cost_food");
					res = true;
				}
				else
				{
					res = true;
					error = true;
					DismissLoadingDialgog(null);

					// When resultInfo_ is missing, the code stays 0 and takes the generic error
					// path below.
					int errCode = 0;
					if(_res.resultInfo_ != null)
					{
						errCode = _res.resultInfo_.err_code_;
					}

					// A money or food shortage shows a plain OK dialog with this scene as listener
					// and offers no retry.
					if(errCode == (int)API.ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY
						|| errCode == (int)API.ErrorCode.ERR_WAR_COST_SHORTAGE_FOOD)
					{
						Dialog.DialogItem item = Dialog.DialogManager.CreateDialog("アビリティ合成",string.Empty,
							"コストが足りません。", null, "OK", 
							true, this, false, GameObject.Find("UI Root").transform);
						item.Show ();
					}
					else
					{
						
						// Any other error offers a retry that reruns _FusionAbility with the same
						// id and callback.
						Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(Dialog.DialogButtonType _type) {
							if(_type == Dialog.DialogButtonType.Positive)
								StartCoroutine (_FusionAbility (_load, _id));
						}
						);
					}
				}
				}
				, _id);

			while(!res)
				{
					yield return 0;
				}

		if (error == true)
		{
			// Stops before _load, so the caller's success callback never runs for this failed
			// attempt.
			yield break;
		}

		yield return 0;

		DismissLoadingDialgog (null);

		// Waits for the full reload, so the caller's callback runs only after the grid has been
		// rebuilt.
		yield return StartCoroutine(_Load ());

		_load ();
	}

	public void UpDataState()
	{
		cmpGoldBar_.UpData (Singleton<UserDataManager>.instance.Gold, false);
		cmpFoodBar_.UpData (Singleton<UserDataManager>.instance.Food, false);
	}

	// すべてのスキルを取得して、_get が false なら自分が持ってないスキル、true なら持っているスキルを返すんよ
	public MasterPartyAbilityData[] GetFusionAbilityList(bool _get)
	{
		// Both branches also require material_type_ == 0, so no ability with another
		// material_type_ is ever returned.
		System.Collections.ArrayList returnList = new System.Collections.ArrayList();

		foreach (MasterPartyAbilityData parent in masterData_.Values)
		{
			if (_get == false)
			{
				if (SearchMyAbility (parent.id_) == null 
				    && parent.material_type_ == 0)
				{
					returnList.Add (parent);
				}
			}
			else
			{
				if (SearchMyAbility (parent.id_) != null 
				    && parent.material_type_ == 0)
				{
					returnList.Add (parent);
				}
			}
		}

		return CommonUtility.ListToArray<MasterPartyAbilityData> (returnList);
	}

	/// <summary>
	/// Builds one cell per ability. mixData and openData have one entry per mix_ id; an id missing
	/// from masterData_ leaves null and false. For example, with mix_ [a, b] where a is owned and
	/// OPEN and b is not owned, openData is {true, false} and the cell is grayed.
	/// </summary>
	private void SetScrollViewItem(MasterPartyAbilityData[] _notGetAbility)
	{
		if (_notGetAbility != null && _notGetAbility.Length > 0)
		{
			for (int i = 0; i < _notGetAbility.Length; i++)
			{
				GameObject obj = NGUITools.AddChild(gridScrollView_.gameObject, preAbilityItem_);
				CmpAbilityFusionItem cmp = obj.GetComponent<CmpAbilityFusionItem>();
				cmp.SetScrollView(scrollView_);

				MasterPartyAbilityData[] mixData = null;
				bool[] openData = null;

				if (_notGetAbility [i].mix_ != null)
				{
					mixData = new MasterPartyAbilityData[ _notGetAbility [i].mix_.Length ];
					openData = new bool[ _notGetAbility [i].mix_.Length ];
									
					for (int j = 0; j < _notGetAbility [i].mix_.Length; j++)
					{
						if (masterData_.ContainsKey (_notGetAbility [i].mix_ [j]))
						{
							mixData [j] = masterData_ [_notGetAbility [i].mix_ [j]];
							AllInOnePartyAbilityData data = SearchMyAbility (mixData [j].id_);
							// An owned material whose status is not OPEN still counts as not open.
							if (data != null && data.status_ == AbilityParam.ABILITY_STATUS.OPEN)
							{
								openData [j] = true;
							}
							else
							{
								openData [j] = false;
							}
																			
						}
					}
				}

				cmp.SetData(_notGetAbility[i], abilityIconAssets_ != null ? abilityIconAssets_.GetSprite (_notGetAbility [i].icon_img_) : null, mixData, openData);
			}
			obj_none_.SetActive(false);
		}
		else
		{
			// The "none" object is shown for both a null and an empty list.
			obj_none_.SetActive(true);
		}

		gridScrollView_.Reposition ();

	}

	public void SetDataResutlWindow(CmpAbilityFusionItem _item, CmpAbilityFusionItem[] _useItems)
	{
		cmpFusionResultWindow_.SetData (_item, _useItems);
	}

	public bool OnClickDialog(int _id, Dialog.DialogButtonType _type)
	{
		if (Dialog.DialogButtonType.Positive == _type)
		{
		}

		// Every button press returns true; the Positive branch takes no action.
		return true;
	}

	public void OnDismissDialog(int _id)
	{

	}

	/// <summary>
	/// Linear search that returns the first owned record whose master id matches, or null.
	/// </summary>
	public AllInOnePartyAbilityData SearchMyAbility(int _id)
	{
		if (myAbilityData_ != null)
		{
			for (int i = 0; i < myAbilityData_.Length; i++)
			{
				if (myAbilityData_ [i].master_.id_ == _id)
				{
					return myAbilityData_ [i];
				}
			}
		}
		return null;
	}

	public SpriteAsset abilityIconAssets
	{
		get { return abilityIconAssets_; }
	}
}
