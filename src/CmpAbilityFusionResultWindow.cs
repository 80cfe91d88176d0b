/*
 * Shows the outcome of a fusion. SetData copies the target's attribute sprite, icon and name from
 * the passed cell into resultItem_, then clones preListItem_ once per material under parentGrid_
 * and fills its "Att", "Att/Icon" and "Name" children. TapCloseResultWindow also closes the open
 * use window and sets a close delegate that destroys the cloned rows, so the next SetData starts
 * with an empty grid.
 */
using UnityEngine;

public class CmpAbilityFusionResultWindow : CmpUIWindow
{
	public GameObject preListItem_;
	public CmpAbilityFusionItem	resultItem_;
	public UIGrid parentGrid_;

	private void Start()
	{
	}
	
	private void Update()
	{
	}

	public void SetData(CmpAbilityFusionItem _resultAbility, CmpAbilityFusionItem[] _useAbility)
	{
		resultItem_.sprite_att_.spriteName = _resultAbility.sprite_att_.spriteName;
		resultItem_.sprite_icon_.sprite2D = _resultAbility.sprite_icon_.sprite2D;
		resultItem_.label_name_.text = _resultAbility.label_name_.text;

		for (int i = 0; i < _useAbility.Length; i++)
		{
			GameObject obj = NGUITools.AddChild (parentGrid_.gameObject, preListItem_);
			obj.transform.Find("Att").GetComponent<UISprite>().spriteName = _useAbility[i].sprite_att_.spriteName;
			obj.transform.Find("Att/Icon").GetComponent<UI2DSprite>().sprite2D = _useAbility[i].sprite_icon_.sprite2D;
			obj.transform.Find("Name").GetComponent<UILabel>().text = _useAbility[i].label_name_.text;
			
			// Hides the "Plus" separator on the last row only; for example, with 3 materials rows
			// 0 and 1 keep it and row 2 hides it.
			if (_useAbility.Length - 1 == i)
			{
				obj.transform.Find("Plus").gameObject.SetActive(false);
			}

			obj.name = "CreateItem";
		}
		// Reposition runs once, after every row has been added, so the grid lays them all out
		// together.
		parentGrid_.Reposition ();

		Open();
	}

	public void TapCloseResultWindow()
	{
		CmpAbilityFusionUseWindow cmp = GameObject.Find ("UI Root").GetComponentInChildren<CmpAbilityFusionUseWindow> ();
		cmp.TapClose ();
		closeFinishDelegate_ = 
		delegate()
		{
			foreach (Transform obj in parentGrid_.transform)
			{
				Destroy(obj.gameObject);
			}
		};
		Close ();
	}

}
