/*
 * Plays the new-unit acquisition effect through a CmpGetNewUnit component. Load must first fetch
 * and read the unit option asset and hand it to that component. SetupNewEffect then feeds in the
 * unit data and reveals the effect over two frames. When the component reports it has finished,
 * the control hides itself and reports the unit id through newUnitFinishDelegate_.
 */
using System.Collections;
using UnityEngine;

public class CmpNewUnitControl : MonoBehaviour
{
	public CmpGetNewUnit cmpGetNewUnit_;
	private int currentUnitId_;
	private UnitOptionAsset optionAsset_;
	public CmpNewUnitControl.OnNewUnitFinish newUnitFinishDelegate_;

	private void OnDestroy()
	{
		this.cmpGetNewUnit_ = null;
		if (this.optionAsset_ != null)
		{
			this.optionAsset_.Clear();
			this.optionAsset_ = null;
		}
		this.newUnitFinishDelegate_ = null;
	}

	private void Start()
	{
		if (this.cmpGetNewUnit_)
		{
			this.cmpGetNewUnit_.finished_delegate_ = new CmpGetNewUnit.getNewUnitFinished(this.OnGetNewUnitFinished);
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// UnitOptionAsset.Load reports through a callback, and the loop polls each frame until it
	/// fires, with no timeout. A null asset skips reading but is still passed on.
	/// </summary>
	public IEnumerator Load()
	{
		yield return 0;
		bool ret = false;
		UnitOptionAsset.Load(delegate(UnitOptionAsset _data)
		{
			this.optionAsset_ = _data;
			ret = true;
		}, false);
		while (!ret)
		{
			yield return 0;
		}
		if (this.optionAsset_ != null)
		{
			yield return base.StartCoroutine(this.optionAsset_.ReadKoma());
			yield return base.StartCoroutine(this.optionAsset_.ReadIcon());
			this.optionAsset_.CloseBundle();
		}
		yield return 0;
		if (this.cmpGetNewUnit_)
		{
			this.cmpGetNewUnit_.SetUnitOptionAsset(this.optionAsset_);
		}
		yield break;
	}

	public void SetupNewEffect(AllInOneUnitData _unit, UnitAsset _asset)
	{
		this.currentUnitId_ = _unit.master_.id_;
		if (this.cmpGetNewUnit_)
		{
			this.cmpGetNewUnit_.SetData_Hunt(_unit, _asset);
		}
		base.StartCoroutine(this.RequestShow());
	}

	private IEnumerator RequestShow()
	{
		yield return 0;
		this.SetVisible(true);
		yield return 0;
		if (this.cmpGetNewUnit_)
		{
			this.cmpGetNewUnit_.gameObject.SetActive(true);
		}
		yield break;
	}

	public void SetVisible(bool _visible)
	{
		if (_visible)
		{
			base.transform.localPosition = Vector3.zero;
		}
		else
		{
			// Hidden by moving 1400 units to the right in local space rather than by deactivating
			// the object.
			Vector3 localPosition = new Vector3(1400f, 0f, 0f);
			base.transform.localPosition = localPosition;
		}
	}

	public void OnGetNewUnitFinished()
	{
		base.StartCoroutine(this.RequestClose());
	}

	private IEnumerator RequestClose()
	{
		yield return 0;
		this.SetVisible(false);
		yield return 0;
		if (this.newUnitFinishDelegate_ != null)
		{
			this.newUnitFinishDelegate_(this.currentUnitId_);
		}
		yield break;
	}

	public delegate void OnNewUnitFinish(int _unitId);
}
