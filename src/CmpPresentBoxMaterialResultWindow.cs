/*
 * Shows the materials gained from dismantling, with warnings for failures that were expired or
 * otherwise refused, and restores the scene's icon touch when closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpPresentBoxMaterialResultWindow : CmpUIWindow
{
	public GameObject objErrorText1_;
	public GameObject objErrorText2_;
	public UIScrollView scrollView_;

	public GameObject prePresentIcon_;

	void Start()
	{

	}

	void Update()
	{

	}

	public void SetData(Dictionary<int, int> _power, bool _getOver, bool _timeOver, UIAtlas _atlas)
    {
		if (_getOver)
        {
			objErrorText1_.gameObject.SetActive(true);
        }

		if (_timeOver)
        {
			objErrorText2_.gameObject.SetActive(true);
        }

		Dictionary<int, MasterMaterialData> data = MasterMaterialData.Load();
		// One icon per returned material id with its count; ids missing from the material master
		// table are skipped.
		foreach (int id in _power.Keys)
        {
			if (data.ContainsKey(id))
            {
				GameObject obj = NGUITools.AddChild(scrollView_.transform.FindChild("Grid").gameObject, prePresentIcon_);
				CmpPresentItemIcon icon = obj.GetComponent<CmpPresentItemIcon>();
				icon.SetItemData(_atlas, data[id].iconPartsName_);
				icon.SetData(null, data[id].name_, 120, _power[id]);
			}
		}
		scrollView_.transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
		scrollView_.ResetPosition();

		// Lays the grid out again once opening has finished and the window is at full scale.
		openFinishDelegate_ = delegate
		{
			windowUISprite_.transform.localScale = new Vector3(1, 1, 1);
			scrollView_.transform.FindChild("Grid").GetComponent<UIGrid>().Reposition();
			scrollView_.ResetPosition();
		};
	}

	public void TapCloseButton()
	{
		closeFinishDelegate_ = delegate
		{
			CmpPresentBoxSceneMain main = GameObject.Find("RootObject/Script").GetComponent<CmpPresentBoxSceneMain>();
			if (main != null)
			{
				main.SetTouchMainScrollIcon(true);
			}
			Destroy(gameObject);
		};
		Close();
	}

}
