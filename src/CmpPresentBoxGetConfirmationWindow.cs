/*
 * Confirms taking presents into the unit box: SetData lays out one icon per item and marks those
 * beyond the free box slots, and TapYesButton runs the scene's _OutputPresent coroutine, whose
 * callback closes and destroys the dialog.
 */
using UnityEngine;

public class CmpPresentBoxGetConfirmationWindow : CmpUIDialog
{
	public GameObject objErrorText_;

	private bool resultFlag_;

	private CmpPresentItem[] cmpItem_;

	void Start()
	{

	}

	void Update()
	{

	}

	public void SetData(CmpPresentItem _item, UnitOptionAsset _unitOptionAsset)
    {
		CmpPresentItem[] items = new CmpPresentItem[1] { _item };
		SetData(items, _unitOptionAsset);
	}

	public void SetData(CmpPresentItem[] _items, UnitOptionAsset _unitOptionAsset)
	{ 
		GameObject obj = Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/PresentBox/PresentIcon");
		CmpPresentBoxSceneMain main = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();

		// Free slots are the box maximum minus units owned. Example: max 100, owned 98, 5 items
		// gives 2 free and limitOver 3, so icons at indices 0 to 2 get the over-limit mark.
		int unitMax = main.userData.ownunit_max_ - main.myNumUnit;
		int limitOver = 0;
		if (_items.Length > unitMax)
        {
			limitOver = _items.Length - unitMax;
		}

		for (int i = 0; i < _items.Length; i++)
		{
			MasterUnitData data = _items[i].masterUnitData();
			GameObject instanceBox = NGUITools.AddChild(windowUISprite_.transform.FindChild("BoxWindoe").gameObject, obj);

			CmpPresentItemIcon icon = instanceBox.GetComponent<CmpPresentItemIcon>();
			icon.SetUnitData(data, _items[i].typeSprite, _items[i].frontSprite, _items[i].pieceSprite);
			icon.SetData(_items[i].icoSprite, data.name_, 115f, _items[i].presentData.color_);
			// Two rows of ten, 115 apart: indices 0 to 9 sit at y 60 from x -517.5, and indices
			// from 10 move 125 lower, restarting at the first column.
			instanceBox.transform.localPosition = new Vector3(-517.5f + ((i < 10) ? i : i - 10) * 115, 60 - ((i < 10) ? 0 : 125));

			if (i < limitOver)
            {
				icon.unitMax_.gameObject.SetActive(true);
            }
		}

		objErrorText_.SetActive(unitMax < _items.Length);
		cmpItem_ = _items;
    }

	/// <summary>
	/// Re-enables touch on the scene's main scroll icons, if the scene component is found, before
	/// destroying the dialog.
	/// </summary>
	public void TapCloseButton()
	{
		closeFinishDelegate_ = delegate
		{
			CmpPresentBoxSceneMain main = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
			if (main != null)
			{
				main.SetTouchMainScrollIcon(true);
			}
			Destroy(gameObject);
		};
		Close();
	}

	public void TapYesButton()
	{
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.GET_REWARD), 1.0f);
		GameObject sceneObj = GameObject.Find("RootObject/Script");
		// Without the scene object only the sound plays and the dialog stays open.
		if(sceneObj)
        {
			CmpPresentBoxSceneMain sceneMain = sceneObj.GetComponent<CmpPresentBoxSceneMain>();
			StartCoroutine(sceneMain._OutputPresent(delegate
			{
				Close();
				closeFinishDelegate_ = delegate
				{
					Destroy(gameObject);
				};
			}, cmpItem_, true));
		}
	}

	public bool resultFlag
    {
		get
        {
			return resultFlag_;
        }
    }
}
