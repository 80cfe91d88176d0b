/*
 * Watches its own children for an item being dragged and reports the drag to a DragItemListener in
 * main-camera world coordinates. Update picks up the first child as the target when it appears and
 * hooks its finish callback. On each frame while the target is dragged, it either cancels or
 * reports the position, depending on whether the target sits over a UI-layer 2D collider.
 */
using UnityEngine;

public class CmpUIDragDropRoot : MonoBehaviour
{
	private Camera uiCamera_;
	
	private Camera mainCamera_;

	private GameObject targetObject_;

	private CmpAbilityDragItem dragDropItem_;
	
	public DragItemListener listener_
	{
		get;set;
	}
	
	private void OnDestroy()
	{
		targetObject_ = null;
		dragDropItem_ = null;

		uiCamera_ = null;

		listener_ = null;
	}

	private void Start()
	{
		mainCamera_ = Camera.main;
	}
	
	private void Update()
	{
		if(!uiCamera_)
		{
			uiCamera_ = UICamera.currentCamera;
		}
				
		// 制御しているとき
		if(0 < transform.childCount)
		{
			if(!targetObject_)
			{
				// 制御しているとき
				targetObject_ = transform.GetChild(0).gameObject;
				// A z scale of 0 flattens the dragged item.
				targetObject_.transform.localScale = new Vector3(1, 1, 0);
				
				dragDropItem_ = targetObject_.GetComponent<CmpAbilityDragItem>();
				dragDropItem_.finishDelegate_ = OnDragFinish;
				
				ItemDragStart();
			}
			else
			{
				if(dragDropItem_.IsDragging())
				{
					// ドラッグ終了時にキャンセル処理をするかの判定
					bool isCancel = CancelCheck(targetObject_.transform.position);
					// Cancel with true is reported on every frame the item stays over UI, not just
					// once.
					if(isCancel)
					{
						// ドラッグ中でキャンセル処理
						ItemDragCancel(true);
					}
					else
					{
						// 指定の位置
						Vector3 pos = UICameraToMainWorldPosition();
						ItemDragging(pos);
					}
				}
			}
		}
		else
		{
			// Clearing these lets the next child added be picked up as a new target.
			targetObject_ = null;
			dragDropItem_ = null;
		}
	}
	
	public void OnDragFinish()
	{
		// ドラッグ終了時にキャンセル処理をするかの判定
		bool isCancel = CancelCheck(targetObject_.transform.position);
		if(isCancel)
		{
			// ドラッグ終了でキャンセル処理
			ItemDragCancel(false);
		}
		else
		{
			// 指定の場所
			Vector3 pos = UICameraToMainWorldPosition();				
			ItemDragFinish(pos);
		}
	}
	
	// 座標を UICamera → Worldへ
	private Vector3 UICameraToMainWorldPosition()
	{
		// The screen point keeps the UI camera's depth as z, and the main camera uses that same z
		// when converting back.
		Vector3 screenPos = uiCamera_.WorldToScreenPoint(targetObject_.transform.position);
		Vector3 posWorld = mainCamera_.ScreenToWorldPoint(screenPos);
		return posWorld;
	}

	
	private void ItemDragStart()
	{
		if(listener_ != null)
		{
			listener_.OnDragStart(dragDropItem_);
		}
	}
	
	private void ItemDragging(Vector3 _worldPos)
	{
		if(listener_ != null)
		{
			listener_.OnDragging(dragDropItem_,_worldPos);
		}
	}
	
	private void ItemDragFinish(Vector3 _worldPos)
	{
		if(listener_ != null)
		{
			listener_.OnDragFinish(dragDropItem_, _worldPos);
		}
	}
	
	private void ItemDragCancel(bool _isDragging)
	{
		if(listener_ != null)
		{
			listener_.OnDragCancel(dragDropItem_ , _isDragging);
		}
	}

	#region ドラッグ途中のキャンセル

	public void DragCancel()
	{
		if(dragDropItem_ != null)
		{
			dragDropItem_.StopDragging(dragDropItem_.gameObject);
		}
	}

	/// <summary>
	/// ドラッグキャンセルしていい場所かどうかを調べる
	/// </summary>
	/// <returns><c>true</c>, if size was cancelled, <c>false</c> otherwise.</returns>
	/// <param name="_pos">Position.</param>
	public bool CancelCheck(Vector3 _pos)
	{
		// Casting with a zero direction hits any UI-layer 2D collider under the point. For
		// example, with the built-in UI layer 5 the mask is 1 << 5 = 32.
		int mask = 1 << LayerMask.NameToLayer("UI");
		RaycastHit2D hit = Physics2D.Raycast(_pos, Vector2.zero, 20, mask);
		if(hit)
		{
			return true;
		}

		return false;
	}

	#endregion
}
