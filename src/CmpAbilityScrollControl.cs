/*
 * Wraps the ability list's scroll view. Items are parented under abilityListObject_, and ResetSort
 * re-sorts the wrapped content and then rebuilds the scroll over the following frame. A scroll
 * sound plays each time the scroll view reports an interval position, provided dragging is
 * allowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アビリティ選択用のスクロール操作クラス.
/// </summary>
public class CmpAbilityScrollControl : MonoBehaviour
{
    //---------------------------------------------------------
    public CmpUIAbilityScroll scrollView_;
    public UIWrapContent wrapContent_;
    public GameObject abilityListObject_;

    //---------------------------------------------------------

    private void OnDestroy()
    {
        scrollView_ = null;
        wrapContent_ = null;
        abilityListObject_ = null;
    }
    private void Awake()
    {
        if ( !scrollView_ )
        {
            TraceLogUtility.ErrorLog( "CmpAbilityScrollControl#Awake Not Attach Component for \"CmpUIAbilityScroll\"." );
        }

        if ( !wrapContent_ )
        {
            TraceLogUtility.ErrorLog( "CmpAbilityScrollControl#Awake Not Attach Component for \"UIWrapContent\"." );
        }

        if ( !abilityListObject_ )
        {
            TraceLogUtility.ErrorLog( "CmpAbilityScrollControl#Awake Not Attach Component for \"GameObject\"." );
        }

    }

    private void Start()
    {
        if( scrollView_ != null )
        {
            // Hooked up in Start, after Awake has checked the references.
            scrollView_.intervalPosDelegate_ = new CmpUIAbilityScroll.OnIntervalPosition( OnIntervalPosition );
        }
    }

	private void Update() { }

	/// <summary>
    /// アビリティアイコンを可変一覧に追加.
	/// </summary>
	public void AddAbilityItem( ref GameObject _item )
	{
		_item.transform.parent = abilityListObject_.transform;
	}

	/// <summary>
	/// 並び替え.
	/// </summary>
	public void ResetSort()
	{
		wrapContent_.SortBasedOnScrollMovement();

        // The coroutine is started by name, so the method must keep the name Reset.
        StartCoroutine( "Reset" );    
	}

    IEnumerator Reset()
    {
        // Waits one frame so the first sort has taken effect before sorting again and resetting
        // the position.
        yield return 0;

        wrapContent_.SortBasedOnScrollMovement();    

        scrollView_.scrollView.ResetPosition();
        scrollView_.SettingContentItem( true );
        // Nudges the list down by one unit after the reset and before the scroll animation starts.
        scrollView_.scrollView.MoveRelative( new Vector3( 0, -1, 0 ) );

        scrollView_.UiScrollAnimation();
    }

    /// <summary>
    /// スクロール操作を制限する.
    /// </summary>
    public void SetDraggable( bool _isDrag )
    {
        TraceLogUtility.Log("====================SetDraggable=" + _isDrag);

        if ( scrollView_ )
        {
            scrollView_.SetDraggable( _isDrag );
        }
    }

    public bool GetDraggable()
    {
        if ( scrollView_ )
        {
            return scrollView_.GetDraggable();
        }
        return false;
    }

    public void OnIntervalPosition()
    {
        // Silent while dragging is disabled, and also when scrollView_ is missing, since
        // GetDraggable then returns false.
        if( GetDraggable() )
        {
			SoundResource.SE_HUNT_TYPE intervalSE = SoundResource.SE_HUNT_TYPE.ABILITY_SCROLL;
            Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.HuntSE(intervalSE), 1.0f);
        }
    }

	public void SetScrollable( bool _isScroll )
	{
		if( scrollView_ )
		{
			// Enables or disables the scroll view component itself, rather than only its dragging.
			scrollView_.enabled = _isScroll;
		}
	}
}
