/*
 * Popup for a chosen base unit. SetData fills its name, type, job, image, piece, attribute,
 * evolution icon and level bar, then turns global touch off and opens. TapClose turns touch back
 * on once the close finishes. TapSelect stores the unit as BaseUnitData in the shared intent and
 * loads either the unit select scene or the material select scene.
 */
using UnityEngine;

public class CmpUnitStrengthenSelectWindow : CmpUIWindow
{
	public delegate void TapEnterDelegate();

	public TapEnterDelegate tapEnterDelegate_;

	public GameObject objNowLevel_;

	public UILabel name_;

	public UILabel type_;

	public UILabel job_;

	public UI2DSprite image_;

	private AllInOneUnitData baseUnit_;

	private CmpUnitIconEvolution cmpIconEvolution_;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetData(AllInOneUnitData _data, Sprite _uniSprite, Sprite _pieceSprite)
	{
		CmpTouchManager.SetTouchable(false);
		baseUnit_ = _data;
		name_.text = _data.master_.name_;
		type_.text = MasterUnitData.GetLabel(_data.master_.species_);
		job_.text = _data.master_.subSpecies_.name_;
		image_.sprite2D = _uniSprite;
		image_.transform.FindChild("Piece").GetComponent<UI2DSprite>().sprite2D = null;
		image_.transform.FindChild("Piece2").GetComponent<UI2DSprite>().sprite2D = null;
		// Rarity 4 and above uses Piece2, and lower rarities use Piece. Both are cleared first so
		// that only one of them shows.
		string text = ((int)_data.master_.rarity_ >= 4) ? "2" : string.Empty;
		image_.transform.FindChild("Piece" + text).GetComponent<UI2DSprite>().sprite2D = _pieceSprite;
		// The attribute shows only when color_ is non-null, non-empty and has a non-zero first
		// entry.
		if (_data.color_ != null && _data.color_.Length != 0 && _data.color_[0] != 0)
		{
			image_.transform.FindChild("Attribute").gameObject.SetActive(value: true);
			image_.transform.Find("Attribute").GetComponent<UISprite>().spriteName = CmpUnitStrengthenExeUnitSceneMain.GetAttributeSpriteName(_data.color_);
		}
		else
		{
			image_.transform.FindChild("Attribute").gameObject.SetActive(value: false);
		}
		// The evolution icon is created once and reused on later calls.
		if (cmpIconEvolution_ == null)
		{
			UISprite component = windowUISprite_.transform.Find("BaseUnit/UnitFrame/bg").GetComponent<UISprite>();
			cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitListIconEvolution(component.gameObject, _data.master_, component.width, component.width / 3, true);
		}
		else
		{
			cmpIconEvolution_.SetEvolution(_data.master_);
		}
		SetLevel(objNowLevel_, _data.lvCap_, _data.lv_, _data.exp_, _data.GetExpTable());
		Open();
	}

	private void SetLevel(GameObject _obj, int _maxLevel, int _level, int _exp, int[] _expTable)
	{
		UISprite component = _obj.transform.FindChild("BarFrame/Bar").GetComponent<UISprite>();
		// The bar scales to the frame's own width rather than to a fixed length.
		int width = _obj.transform.FindChild("BarFrame").GetComponent<UISprite>().width;
		int[] unitState = CmpUnitStrengthenExeBaseUnit.GetUnitState(_level, _maxLevel, _expTable, _exp, width);
		_obj.transform.FindChild("Level").GetComponent<UILabel>().text = "Lv." + _level + "/" + _maxLevel;
		_obj.transform.FindChild("ExpText").GetComponent<UILabel>().text = unitState[0] + "/" + unitState[1] + " exp";
		component.SetDimensions(unitState[2], component.height);
	}

	public void SetFaceSprite(string _imgName, Sprite _face)
	{
		// Only a sprite whose name matches the current base unit replaces the image. Calls made
		// before SetData change nothing.
		if (baseUnit_ != null && baseUnit_.master_.imgName_ == _imgName)
		{
			image_.sprite2D = _face;
		}
	}

	public void TapClose()
	{
		Close();
		closeFinishDelegate_ = delegate
		{
			CmpTouchManager.SetTouchable(true);
			base.gameObject.SetActive(value: false);
		};
	}

	public void TapSelect(GameObject _obj)
	{
		// Tutorial hook, which runs before the scene change.
		if (tapEnterDelegate_ != null)
		{
			tapEnterDelegate_();
		}
		IntentManager instance = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = instance.getIntent("UnitStrengthen");
		if (intent == null)
		{
			intent = new IntentManager.Intent();
			instance.putIntent("UnitStrengthen", intent);
			intent = instance.getIntent("UnitStrengthen");
		}
		intent.putObject("BaseUnitData", baseUnit_);
		// The button named UnitButton opens unit selection, and any other button opens material
		// selection.
		if (_obj.name == "UnitButton")
		{
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenUnitSelectScene");
		}
		else
		{
			Singleton<FadeManager>.instance.LoadLevel("UnitStrengthenMaterialSelectScene");
		}
	}
}
