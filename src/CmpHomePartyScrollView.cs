/*
 * Builds a horizontal NGUI wrap list of party unit cards and, while the list is scrolling, moves
 * each card along an arc, scaling and depth-sorting it by its distance from the view centre.
 * SetData creates one child per non-null unit and sizes the items to share the panel width. A
 * coroutine then waits one frame before hooking the centring callback and recentring. scrollFlag_
 * gates the per-frame animation: SetData and drag start set it, and stopped motion clears it. The
 * centred card is shown in full colour and fills the detail window, and a short tap on it opens
 * the player info scene or the unit list scene.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CmpHomePartyScrollView : MonoBehaviour
{
    /// <summary>
    /// Null until SetData runs; the methods that read it return early in that case.
    /// </summary>
    private HomePartyUnit[] scrollItems_;

    public GameObject datailWindow_;

    public UIScrollView scrollView_;
    public UIWrapContent wrap_;

    public Transform CenterAnchor;
    public Transform PointAnchor;

    public UIPanel panel_actionTouch_;

/////-----/////-----///// 編成Panelで使用する
	public GameObject preUnit_;

	private Vector3 tapPosition_;
	private UIPanel scrollPanel_;
	private bool scrollFlag_ = false;
/////-----/////-----/////


	void Start ()
    {
        // Plain assignment replaces any handlers already on these delegates.
        scrollView_.onDragStarted = new UIScrollView.OnDragNotification(onDragStarted);
        scrollView_.onStoppedMoving = new UIScrollView.OnDragNotification(onStoppedMoving);
	}

	void Update ()
    {
		if(scrollFlag_)
        {
			UIScrollAnimation();
		}
	}
	
	public void SetData(AllInOneUnitData[] _units,
        Dictionary<string, UnitAsset> _unitAssetList,
        UnitOptionAsset _unitOutputAsset)
    {
		scrollFlag_ = true;
		scrollPanel_ = scrollView_.GetComponent<UIPanel>();

        var tempList = new System.Collections.ArrayList();
        for (int i = 0; i < _units.Length; ++i)
        {
            // Null units are skipped. Names use tempList.Count, so they stay consecutive
            // (HomePartyUnit0, 1, ...), and onCenter and DatailSceneCenterUnit match cards by
            // these names.
            if (_units[i] == null) continue;
            GameObject obj = NGUITools.AddChild(wrap_.gameObject, preUnit_);
			obj.name = "HomePartyUnit" + tempList.Count.ToString();
			UI2DSprite im_unit = obj.transform.FindChild("UnitSprite").GetComponent<UI2DSprite>();
			UI2DSprite frame = obj.transform.FindChild("UnitSprite/Piece").GetComponent<UI2DSprite>();
			UI2DSprite frame2 = obj.transform.FindChild("UnitSprite/Piece2").GetComponent<UI2DSprite>();

			im_unit.sprite2D = _unitAssetList[_units[i].master_.imgName_].GetFront2Sprite();
            // Rarity 4 and above uses the second frame sprite; otherwise the first is used. The
            // other frame keeps its prefab sprite.
            if ((int)_units[i].master_.rarity_ >= 4)
            {
                frame2.sprite2D = _unitOutputAsset.GetUnitKoma(_units[i].master_.rarity_);
            }
            else
            {
                frame.sprite2D = _unitOutputAsset.GetUnitKoma(_units[i].master_.rarity_);
            }
            tempList.Add(new HomePartyUnit(obj, im_unit, frame, frame2, _units[i]));
		}

        // Each item gets an equal share of the view width minus 20. For example, a width of 820
        // with 4 units gives an item size of 200.
        wrap_.itemSize = (int)((this.scrollPanel_.GetViewSize().x-20) / tempList.Count);
        scrollItems_ = CommonUtility.ListToArray<HomePartyUnit>(tempList);
        tempList.Clear();
        tempList = null;

        wrap_.SortBasedOnScrollMovement();
        this.StartCoroutine("Reset");
    }

    IEnumerator Reset()
    {
        // Yields one frame, so the centring hook and position reset run after the children created
        // in SetData have been through a frame.
        yield return 0;
        this.wrap_.GetComponent<UICenterOnChild>().onCenter = onCenter;

        scrollView_.ResetPosition();
        scrollView_.MoveRelative(new Vector3(-1, 0, 0));
        this.wrap_.GetComponent<UICenterOnChild>().Recenter();

        // Applies the arc layout once at once, even when no scroll movement follows.
        this.UIScrollAnimation();
	}


	// 2.5D風にアニメーションさせる(進行度からxyz算出してアタッチ対象のd座標を毎フレームアップデート)
	public void UIScrollAnimation()
    {
		if (scrollItems_ == null) return;
		
		// The clip offset is the scrolled amount, so x below is each card's offset from the view
		// centre.
		float baseX = scrollPanel_.clipOffset.x;

		for (int i = 0; i < scrollItems_.Length; ++i)
        {
            GameObject obj = scrollItems_[i].parentObj_;
            if (obj == null) continue;
            if (!obj.activeSelf) continue;
			
            Vector3 pos = obj.transform.localPosition;
			
			float x = pos.x - baseX;
			const float radius = 600f;
			
			// The angle comes from x against a fixed radius of 600, and y is the PointAnchor
			// height plus 600 times MyCos of that angle.
			float rad = Mathf.Atan2(x, -radius);
			float y = PointAnchor.localPosition.y + radius *  CommonUtility.MyCos(rad);
			
			float fromCenter = x * ((x > 0)?1:-1);
			
            Vector3 setY = obj.transform.localPosition;
            setY.y = y;
            obj.transform.localPosition = setY;
			
			// Scale is (W - d) / W for view width W and distance d. For example, W 800 and d 200
			// give 0.75, and the centre gives 1.
			float scaleBase = 1.0f / scrollPanel_.GetViewSize().x * (scrollPanel_.GetViewSize().x - fromCenter);
            obj.transform.localScale = new Vector3(scaleBase, scaleBase, 1f);
			
            // Depth is scale * 50 truncated, so 0.75 gives 37. Cards nearer the centre draw on
            // top, and both frames sit one below their card's art.
            int depth = (int)(scaleBase * 50);
            scrollItems_[i].uiSprite_.depth = depth;
            scrollItems_[i].uiPiece_.depth = depth - 1;
            scrollItems_[i].uiPiece2_.depth = depth - 1;
			

			//------　キャラの立ち絵が横にずれない様に補正をかける　------//
			
			Vector3 revN = Vector3.zero;
			// Beyond a quarter of (width - 20) from the centre, the art is pulled back toward the
			// centre by (d - limit) * 2 / scale. For example, with W 820 the limit is 200, and d
			// 300 gives a scale of about 0.634 and an offset of about 315.
			float removeDistance = (scrollPanel_.GetViewSize().x-20) / 4f;
			
			if(fromCenter > removeDistance)
            {
				float multiVolume = 1f / scaleBase * 2;
				revN.x = (fromCenter - removeDistance) * multiVolume * ((x > 0)?-1:1);
			}
			
            // Inside the limit revN stays zero, which returns the art to its card's origin.
            scrollItems_[i].uiSprite_.transform.localPosition = revN;
		}
	}

	
	/// <summary>
	/// Fills the name, level and species labels. A player unit shows the user's name instead of its
	/// master name.
	/// </summary>
	private void SetDatailWindow(AllInOneUnitData _unit)
    {
        if (_unit == null)
        {
            return;
        }

		string unitName = _unit.master_.name_ ;

		//PlayerInfo名前にタッチしたとき.
		if (_unit.IsPlayer())
        {
            //本当のPlayerの名前.
            unitName = Singleton<UserDataManager>.instance.UserName;
        }

		//名前.
		datailWindow_.transform.FindChild("Window/Name").GetComponent<UILabel>().text = "【" + unitName + "】";
		//レベル.
		datailWindow_.transform.FindChild("Window/Lv").GetComponent<UILabel>().text = _unit.lv_.ToString();

		string speciesName = string.Empty;

		//種族情報.
		speciesName = MasterUnitData.GetLabel(_unit.master_.species_) + "・" + _unit.master_.subSpecies_.name_;
		
		datailWindow_.transform.FindChild("Window/Species").GetComponent<UILabel>().text = speciesName;
	}

	/// <summary>
	/// Cards are matched by name. Only the centred card is white and reset to scale 1, and all
	/// other cards are grey.
	/// </summary>
	private void onCenter(GameObject _obj)
    {
        if (scrollItems_ == null)
        {
            return;
        }

        for (int i = 0; i < scrollItems_.Length; ++i)
		{
            if (scrollItems_[i].parentObj_.name == _obj.name)
            {
                scrollItems_[i].uiSprite_.color = Color.white;

                // 中央になったら大きく表示する
                scrollItems_[i].parentObj_.transform.localScale = new Vector3(1f, 1f, 1f);

                //パーティー編のみ, 中央に来たキャラのデータを表示する情報窓を更新.
                SetDatailWindow(scrollItems_[i].data_);
            }
            else
            {
                scrollItems_[i].uiSprite_.color = Color.gray;
            }
		}
	}

	/// <summary>
	/// Dragging plays the swipe sound and resumes the per-frame arc animation.
	/// </summary>
	private void onDragStarted()
    {
        Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(SoundResource.SE_COMMON_TYPE.SWIP));
        scrollFlag_ = true;
    }

	/// <summary>
	/// Stops the per-frame arc animation once the scroll view stops moving.
	/// </summary>
	private void onStoppedMoving()
	{
		scrollFlag_ = false;
	}

	/// <summary>
	/// Stores the press point in world space, taken from the main camera at depth 1, for the
	/// distance check in TapUpParty.
	/// </summary>
	public void TapDownParty()
    {
		tapPosition_ = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
	}

	public void TapUpParty()
    {
		Vector3 endTapPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y,1));
		
		// A press and release less than 0.3 world units apart counts as a tap rather than a drag.
		if(Vector3.Distance(tapPosition_, endTapPos) < 0.3f)
        {
			DatailSceneCenterUnit();
		}
	}

	public void DatailSceneCenterUnit()
    {
        if (scrollItems_ == null)
        {
            return;
        }

        var centeredObject = wrap_.GetComponent<UICenterOnChild>().centeredObject;

		// Finds the centred card by name and opens either the player info scene or the unit list
		// scene for it.
		for (int i = 0 ; i < scrollItems_.Length ; ++i)
		{
			if (scrollItems_[i].parentObj_.name == centeredObject.name)
            {
                var unit = scrollItems_[i].data_;

				//プレイヤー情報のUnitを押した.
				if(unit.IsPlayer())
				{
                    CmpFooterMenu.GotoPlayerInfoScene(null);
				}
				else
				{
					IntentManager intentManager = Singleton<IntentManager>.instance;
					
					// If no UnitList intent exists, one is created and stored, then fetched again,
					// so that the instance held by the manager is the one written to.
					IntentManager.Intent intent = intentManager.getIntent("UnitList");
					if(intent == null)
					{
						intent = new IntentManager.Intent();
						intentManager.putIntent("UnitList",intent);
						intent = intentManager.getIntent("UnitList");
					}
					
					// The unit's partyId_ is passed to UnitListScene under the key "InfoIndex".
					intent.putInt("InfoIndex", unit.partyId_);
					
                    Singleton<FadeManager>.instance.LoadLevel("UnitListScene");
				}
				
				break;
			}
			
		}
	}

	public void SetActionTouchPanel(bool _active)
    {
		// Unity's object boolean check: the panel is toggled only if it is assigned and not
		// destroyed.
		if(panel_actionTouch_)
        {
			panel_actionTouch_.gameObject.SetActive(_active);
		}
	}

}
