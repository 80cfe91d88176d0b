/*
 * Base class for the views of the war info scene. SetVisible stores the flag, moves the view 1000
 * units down to hide it or back to the origin to show it, and then calls the subclass hook
 * DoSetVisible.
 */
using UnityEngine;

/// <summary>
/// This is base class of views which belong to CmpTerritoryInfoScene.
/// </summary>
public abstract class CmpTerritoryViewBase : CmpBaseScene
{
	private static readonly Vector3 InvisibleAnchor = new Vector3(0.0f, -1000.0f, 0.0f);
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	protected bool isVisible_;

	public override void _Awake()
	{
	}

	public override void _Start()
	{
	}

	public override void _Update()
	{
	}

	public override void _OnDestroy()
	{
	}

	public void SetVisible(bool visible)
	{
		isVisible_ = visible;
		
		if (visible)
		{
			this.transform.localPosition = VisibleAnchor;
		}
		else
		{
			this.transform.localPosition = InvisibleAnchor;
		}

		// Called after the flag and position are set, so overrides read the new isVisible_.
		DoSetVisible();
	}

	protected abstract void DoSetVisible();
}
