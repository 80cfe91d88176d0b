/*
 * Listener callbacks for an ability drag icon: drag start, each drag step with its world position,
 * drop, and cancel.
 */
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;
using UnitParam;

public interface DragItemListener
{
	void OnDragStart(CmpAbilityDragItem _dragIcon);
	void OnDragging(CmpAbilityDragItem _dragIcon, Vector3 _worldPos);
	void OnDragFinish(CmpAbilityDragItem _dragIcon, Vector3 _worldPos);
	void OnDragCancel(CmpAbilityDragItem _dragIcon ,bool isDragging);
}
