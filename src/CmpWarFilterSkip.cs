/*
 * A touch target that ignores press and drag and, on release, calls SkipStart on the scene object
 * named SceneScript.
 */
using UnityEngine;

public class CmpWarFilterSkip : CmpTouchManager.CmpTarget
{
	public override void OnTouchDown(Vector3 _touchPos){}
	public override void OnTouchDrag(Vector3 _touchPos){}
	public override void OnTouchUp(Vector3 _touchPos)
	{
		GameObject.Find("SceneScript").GetComponent<CmpWarScene>().SkipStart();
	}
}
