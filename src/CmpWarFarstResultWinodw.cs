/*
 * A result window that fills a UIGrid with one reward item per entry passed to SetRewardList. It
 * forwards its OK button to the callback set through SetOnTapBtnOKDelegte.
 */
using UnityEngine;
using System.Collections.Generic;
public class CmpWarFarstResultWinodw : CmpUIWindow
{
	public delegate void OnTapBtnOK_();
	public OnTapBtnOK_ onTapBtnOKDelegte_ = null;

	public GameObject rewardItemPrefab_;

	public UIGrid gridReword_;
	
	public List<JsonData> rewordList_;

	public void SetRewardList( List<RewardData> _rewordList ){
		foreach( RewardData _reword in _rewordList ){

			GameObject tmp = GameObject.Instantiate(rewardItemPrefab_) as GameObject;

			tmp.transform.parent = gridReword_.transform;
			// Assigning a parent keeps world scale, so the local scale is reset to 1 to match the
			// grid.
			tmp.transform.localScale = new Vector3(1,1,1);

			CmpWarRewardItem currentObj = tmp.GetComponent<CmpWarRewardItem>();
			currentObj.SetData(_reword);
			gridReword_.AddChild(tmp.transform);

		}

	}
	public void OnTapBtnOK() {
		if (onTapBtnOKDelegte_ != null)
		{
			onTapBtnOKDelegte_();
		}
	}

	public void SetOnTapBtnOKDelegte( OnTapBtnOK_ _callBack ){
		onTapBtnOKDelegte_ = _callBack;
	}
}
