/*
 * Shows a reward icon inside a mission row: either a unit face sprite or a sprite from an atlas,
 * with a count label and up to two attribute color marks. Start fills any unassigned references by
 * searching child names, and finds a shared touch-detail panel under the UI root. SetDataUnit and
 * SetDataOthers size the frame, collider and images, then share SetData_ for the count, attributes
 * and stored text. OnTouchDown and OnTouchUp show and hide the detail panel above the icon with
 * that stored text.
 */
using UnityEngine;

public class CmpMissionItemIcon : MonoBehaviour {
	public UISprite unitMax_;
	public UISprite unitRarity_;
	public GameObject imgUnit_;
	public GameObject imgOthers_;
	public GameObject num_;
	/// <summary>
	/// Two attribute slots. Start looks up missing ones as Attribute1 and Attribute2.
	/// </summary>
	public GameObject[] attribute_ = new GameObject[2];

	public GameObject touchDatail_;
	public CmpUITweenControl tweenTouchDatail_;
	public UILabel labelTouchDatail_;
	/// <summary>
	/// Text and size kept from the last SetData_ call, used by the touch-detail panel.
	/// </summary>
	private string drawDatail_;
	private float iconSize_;

	private void Start () {
		// Inspector assignments take priority, and each lookup runs only for a reference that is
		// missing.
		if(touchDatail_ == null) {
			touchDatail_ = GameObject.Find("UI Root/TouchDatail");
		}
		if(touchDatail_ != null) {
			if(tweenTouchDatail_ == null) {
				tweenTouchDatail_ = touchDatail_.transform.FindChild("Data").GetComponent<CmpUITweenControl>();
			}
			if(labelTouchDatail_ == null) {
				labelTouchDatail_ = touchDatail_.transform.FindChild("Data/Label").GetComponent<UILabel>();
			}
		}
		if(imgUnit_ == null) {
			imgUnit_ = this.transform.FindChild("imgUnit").gameObject;
		}
		if(imgOthers_ == null) {
			imgOthers_ = this.transform.FindChild("imgOthers").gameObject;
		}
		if(num_ == null) {
			num_ = this.transform.FindChild("Num").gameObject;
		}
		if(attribute_ == null) {
			attribute_ = new GameObject[2];
		}
		for(int i = 0; i < 2; i++) {
			if(attribute_[i] == null) {
				attribute_[i] = this.transform.FindChild("Attribute" + (i + 1)).gameObject;
			}
		}
	}

	public void OnDestroy()
	{
		if(imgOthers_ != null)
		{
			UISprite spt = imgOthers_.GetComponent<UISprite>();
			if(spt != null){spt.atlas = null;}
		}
		unitMax_ = null;
		unitRarity_ = null;
		imgUnit_ = null;
		imgOthers_ = null;
		num_ = null;

		attribute_ = null;

		touchDatail_ = null;
		tweenTouchDatail_ = null;
		labelTouchDatail_ = null;
	}

	/// <summary>
	/// A null sprite leaves the unit image as it was. Rarity maps to a sprite name offset by one,
	/// so rarity 2 gives lea_3.
	/// </summary>
	public void SetDataUnit(Sprite _iconSprite, string _drawDatail, float _iconSize, int _num, UnitParam.ATTRIBUTE[] _attribute, MasterUnitData _unit) {
		if(_iconSprite != null) {
			imgUnit_.GetComponent<UI2DSprite>().sprite2D = _iconSprite;
			imgUnit_.gameObject.SetActive(true);
		}

		// Zero or negative sizes fall back to 100.
		if(_iconSize <= 0f) {
			_iconSize = 100f;
		}

		this.GetComponent<UISprite>().SetDimensions((int)_iconSize, (int)_iconSize);
		this.GetComponent<BoxCollider>().size = new Vector3(_iconSize, _iconSize, 0f);
		imgOthers_.GetComponent<UISprite>().SetDimensions((int)_iconSize, (int)_iconSize);
		imgUnit_.GetComponent<UI2DSprite>().SetDimensions((int)_iconSize, (int)_iconSize);

		unitRarity_.spriteName = "lea_" + ( (int)_unit.rarity_ + 1 );
		this.GetComponent<UISprite>().spriteName = "icon_waku";

		//フレーム＋エボリューションマークの追加
		CmpUnitIconEvolution.CreateUnitFaceIconEvolution(this.gameObject, _unit, 100f);


		SetData_(_drawDatail, _iconSize, _num, _attribute);
	}

	public void SetDataOthers(string _iconName, string _drawDatail, float _iconSize, int _num, UnitParam.ATTRIBUTE[] _attribute, UIAtlas _atlas) {
		if(!string.IsNullOrEmpty(_iconName)) {
			UISprite spr = imgOthers_.GetComponent<UISprite>();
			// The atlas is swapped in only when it contains the named sprite. Otherwise the name
			// is looked up in the image's current atlas.
			if(_atlas != null && _atlas.GetSprite(_iconName) != null) {
				spr.atlas = _atlas;
			}
			spr.spriteName = _iconName;
			imgOthers_.gameObject.SetActive(true);
		}

		if(_iconSize <= 0f) {
			_iconSize = 100f;
		}

		this.GetComponent<UISprite>().SetDimensions((int)_iconSize, (int)_iconSize);
		this.GetComponent<BoxCollider>().size = new Vector3(_iconSize, _iconSize, 0f);
		imgOthers_.GetComponent<UISprite>().SetDimensions((int)_iconSize, (int)_iconSize);
		imgUnit_.GetComponent<UI2DSprite>().SetDimensions((int)_iconSize, (int)_iconSize);

		this.GetComponent<UISprite>().spriteName = string.Empty;

		SetData_(_drawDatail, _iconSize, _num, _attribute);
	}

	private void SetData_(string _drawDatail, float _iconSize, int _num, UnitParam.ATTRIBUTE[] _attribute) {

		// The max marker is a quarter of the icon height, 25 for a 100 icon, and is hidden here.
		unitMax_.SetDimensions((int)_iconSize, (int)_iconSize/4);

		unitMax_.gameObject.SetActive(false);

		// A count of 0 hides the label, 1 shows it empty, and 3 shows ×3.
		if(_num == 0) {
			num_.gameObject.SetActive(false);
		} else {
			num_.gameObject.SetActive(true);
			if(2 <= _num) {
				num_.GetComponent<UILabel>().text = "×" + _num;
			} else {
				num_.GetComponent<UILabel>().text = string.Empty;
			}
		}

		// Attributes show only when the first entry is set, and slots past the array's end are
		// gray. The loop activates the first slot. The second slot's color is set, but its active
		// state is left as it was.
		if(_attribute != null && 0 < _attribute.Length && _attribute[0] != UnitParam.ATTRIBUTE.NONE) {
			for(int i = 0; i < 2; i++) {
				attribute_[0].gameObject.SetActive(true);
				if(i < _attribute.Length) {
					Color color = Color.gray;
					switch( _attribute[i] ) {
					case UnitParam.ATTRIBUTE.BLACK:		color = Color.black;						break;
					case UnitParam.ATTRIBUTE.BLUE:		color = Color.blue;							break;
					case UnitParam.ATTRIBUTE.GREEN:		color = Color.green;						break;
					case UnitParam.ATTRIBUTE.ORANGE:	color = new Color(1f, 0.7f, 0f);			break;
					case UnitParam.ATTRIBUTE.PURPLE:	color = new Color(0.7f, 0f, 1f);			break;
					case UnitParam.ATTRIBUTE.RED:		color = Color.red;							break;
					case UnitParam.ATTRIBUTE.YELLOW:	color = Color.yellow;						break;
					case UnitParam.ATTRIBUTE.NONE:
					default:							color = Color.gray;							break;
					}
					attribute_[i].GetComponent<UISprite>().color = color;
				} else {
					attribute_[i].GetComponent<UISprite>().color = Color.gray;
				}
			}
		} else {
			attribute_[0].gameObject.SetActive(false);
			attribute_[1].gameObject.SetActive(false);
		}

		iconSize_ = _iconSize;
		drawDatail_ = _drawDatail;
	}

	public void OnTouchDown() {
		if(labelTouchDatail_ != null) {
			labelTouchDatail_.text = drawDatail_;
		}
		if(touchDatail_ != null) {
			Vector3 pos = this.transform.position;
			touchDatail_.transform.position = pos;
			// The panel moves to the icon's world position, then rises by half the icon size plus
			// 20 local units, which is 70 for a 100 icon.
			touchDatail_.transform.localPosition += new Vector3(0f, iconSize_/2f + 20f, 0f);
		}
		if(tweenTouchDatail_ != null) {
			tweenTouchDatail_.Play(true);
		}
	}

	/// <summary>
	/// Plays the detail tween in reverse to hide the panel.
	/// </summary>
	public void OnTouchUp() {
		if(tweenTouchDatail_ != null) {
			tweenTouchDatail_.Play(false);
		}
	}
}
