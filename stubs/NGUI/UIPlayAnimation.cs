// Stand-in for part of the NGUI plug-in: UIPlayAnimation, which plays an animation when its trigger event
// (a click, …) reaches its object.
using UnityEngine;
using AnimationOrTween;

public class UIPlayAnimation : MonoBehaviour
{
	public Trigger trigger = Trigger.OnClick;

	/// <summary>
	/// Only a click plays here; NGUI also handles hover, press and other triggers.
	/// </summary>
	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Animation anim = GetComponentInChildren<Animation>();
			if (anim != null)
			{
				anim.Play();
			}
		}
	}
}
