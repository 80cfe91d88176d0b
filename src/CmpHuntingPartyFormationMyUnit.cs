/*
 * Handles touches on the own-unit list of the party formation screen. Touching an item not yet in
 * formation shows a drag sprite with its image, records the pick in cmpMain_.nowSelect and shows
 * the highlight. Moving more than 0.25 horizontally turns off the item's drag scrolling while the
 * sprite follows the finger. On release over slot 0 to 8, other than the friend slot, that is
 * empty or holds a non-player unit, the unit is placed and the item is marked as in formation;
 * selection is always cleared.
 */
using UnityEngine;

public class CmpHuntingPartyFormationMyUnit : CmpUnitScrollViewItemDelegate
{
    public GameObject objNowSelect_;

    private GameObject unitInfoWindow_;
    private Vector3 tapPosition_;
    /// <summary>
    /// Whether the horizontal drag threshold has been crossed during the current touch.
    /// </summary>
    private bool dragFlag_ = false;     //リストの遷移をオフにする

    public CmpHuntingPartyFormationSceneMain cmpMain_;

    private bool windowPosSet_ = false;

    //判定外の位置をリストから外した時の挙動用
    private bool windowActiveFlag = false;

    /// <summary>
    /// Centre used by HitCheck: the Scroll View's local position with this object's local y added.
    /// </summary>
    private Vector2 scrollViewPosition_;

    void Start()
    {
        scrollViewPosition_ = transform.FindChild("Scroll View").transform.localPosition;
        scrollViewPosition_.y += transform.localPosition.y;
    }

    void Update()
    {
    }

    /// <summary>
    /// Strict bounds test against the panel's view size around that centre; e.g. centre (0,-200)
    /// with view 400x300 accepts x in (-200,200) and y in (-350,-50).
    /// </summary>
    public bool HitCheck(Vector3 pos)
    {
        Vector2 viewSize = transform.FindChild("Scroll View").GetComponent<UIPanel>().GetViewSize();
        if (scrollViewPosition_.x + viewSize.x / 2.0f > pos.x &&
            scrollViewPosition_.x - viewSize.x / 2.0f < pos.x &&
            scrollViewPosition_.y + viewSize.y / 2.0f > pos.y &&
            scrollViewPosition_.y - viewSize.y / 2.0f < pos.y)
        {
            return true;
        }
        return false;
    }

    public override bool OnTouchDown(GameObject _obj, Vector3 _worldPos)
    {

        // Items already in formation, marked by an active FormationSelect child, start no pick.
        if (!_obj.transform.FindChild("FormationSelect").gameObject.activeSelf)
        {
            dragFlag_ = false;

            tapPosition_ = _worldPos;
            cmpMain_.SetGetUnitSprite(_obj.GetComponent<CmpUnitItem>().sprite_unitImg_.sprite2D);

            // Same position mapping as in OnTouchDrag, so the drag sprite starts where it will
            // follow.
            cmpMain_.getUnitSprite.transform.localPosition = new Vector3(_worldPos.x * 100f - 20f, _worldPos.y * 100f + 40f, _worldPos.z);

            // Adding 9 keeps the pick value above the 0 to 8 range that OnTouchUp accepts as slot
            // indices.
            cmpMain_.nowSelect = 9 + _obj.GetComponent<CmpUnitItem>().data_.partyId_;

            cmpMain_.selectMyObj = _obj;

            objNowSelect_.SetActive(true);
            objNowSelect_.transform.position = _obj.transform.position;
        }

        // Returns true only while cmpMain_.tutorialFlag is set.
        if ( cmpMain_.tutorialFlag )
        {
            return true;
        }
		return false;
    }

    public override bool OnTouchDrag(GameObject _obj, Vector3 _worldPos, bool _over)
    {
        bool isMoved = false;

        float dragDistance = 0.0f;
        // Only the horizontal distance from the touch-down point counts.
        if (tapPosition_.x > _worldPos.x)
        {
            dragDistance = tapPosition_.x - _worldPos.x;
        }
        else
        {
            dragDistance = _worldPos.x - tapPosition_.x;
        }

        // Crossing 0.25 turns off drag scrolling and returns true only once per touch; later drags
        // return false.
        if (!dragFlag_ && dragDistance > 0.25f )
        {
            TraceLogUtility.Log("true");
            _obj.GetComponent<CmpUnitItem>().SetDragScroll( false );
            isMoved = true;
            dragFlag_ = true;
        }

        cmpMain_.getUnitSprite.transform.localPosition = new Vector3(_worldPos.x * 100f - 20f, _worldPos.y * 100f + 40f, _worldPos.z);


        return isMoved;
    }

    public override bool OnTouchUp(GameObject _obj, Vector3 _worldPos, bool _over)
    {
        // Drag scrolling is turned back on at every release.
        _obj.GetComponent<CmpUnitItem>().SetDragScroll( true );


        cmpMain_.getUnitSprite.sprite2D = null;

        // -1 means nothing is picked; it is set after every release and cancel.
        if (cmpMain_.nowSelect != -1)
        {
            int Hitnum = cmpMain_.HitCheck(_worldPos);

            if (Hitnum != -1 &&
                Hitnum < 9 &&
                Hitnum != cmpMain_.friendPartyIndex_Copy)
            {

                // A slot accepts the unit if it is empty or holds a unit that is not the player's.
                if ((cmpMain_.units_Copy[Hitnum] == null) ||
                    (cmpMain_.units_Copy[Hitnum] != null && (!cmpMain_.units_Copy[Hitnum].IsPlayer())))
                {
					cmpMain_.NewParyUnit(Hitnum, cmpMain_.nowSelect);
					cmpMain_.ResetPartyGroundColor(Hitnum);

					// Marks the item as in formation so later touches on it start no pick.
					_obj.transform.FindChild("FormationSelect").gameObject.SetActive(true);

                }
            }
        }

        objNowSelect_.SetActive(false);
        cmpMain_.nowSelect = -1;

        return true;
    }

    public override void OnTouchCancel( GameObject _obj )
    {
        TraceLogUtility.Log("OnTouchCancel");
        cmpMain_.nowSelect = -1;
        cmpMain_.getUnitSprite.sprite2D = null;
        objNowSelect_.SetActive(false);
    }
}
