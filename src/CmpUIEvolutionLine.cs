/*
 * Draws the connector between two evolution cards, styled by the next card's evolution state.
 * CreateLine is a coroutine that builds a left half, an optional rotated center piece and a right
 * half from a prefab. It gives each piece its sprite and depth through SetType, sets positions and
 * widths, and passes the pieces to a callback. Each piece hides itself one frame after Start and
 * then fades in through Update's Idle/Anim/Finish states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpUIEvolutionLine : MonoBehaviour
{
	/// <summary>
	/// Each array holds left, center and right sprite names, indexed by the LineType value cast to
	/// int.
	/// </summary>
	static readonly Dictionary<Evolution.EvolutionType, string[]> LineSpriteTable = new Dictionary<Evolution.EvolutionType, string[]>()
	{
		{ Evolution.EvolutionType.Current,  new string[]{ "sinka_left1", "sinka_line1", "sinka_right1" } },
		{ Evolution.EvolutionType.Versed,   new string[]{ "sinka_left2", "sinka_line2", "sinka_right2" } },
		{ Evolution.EvolutionType.Possible, new string[]{ "sinka_left3", "sinka_line3", "sinka_right3" } },
		{ Evolution.EvolutionType.NotOpen,  new string[]{ "sinka_left4", "sinka_line4", "sinka_right4" } },
		{ Evolution.EvolutionType.Close,    new string[]{ "sinka_left5", "sinka_line5", "sinka_right5" } },
	};

	/// <summary>
	/// The declaration order must stay Left, Center, Right to match the indexes of the sprite
	/// arrays.
	/// </summary>
	public enum LineType
	{
		Left,
		Center,
		Right,
	}

	enum State
	{
		Idle,
		Anim,
		Finish,
	}

	public UISprite keepOutImage_;

	UISprite lineSprite_;
	public UIWidget uiWidget_ { get; private set; }

	State state_ = State.Idle;
	float animCounter_;

	LineType lineType_;
	Evolution.EvolutionType type_;

	void OnDestroy()
	{
		lineSprite_ = null;
		uiWidget_ = null;
		keepOutImage_ = null;
	}

	void Awake()
	{
		// SetType and SetAlpha depend on these cached components. CreateLine calls SetType right
		// after AddChild, so this setup must happen here in Awake.
		lineSprite_ = GetComponent<UISprite>();
		uiWidget_ = GetComponent<UIWidget>();

		state_ = State.Idle;
	}

	void Start()
	{
		StartCoroutine(ReqeustAnimation());
	}

	IEnumerator ReqeustAnimation()
	{
		// The piece is hidden one frame after Start, and the fade begins from zero.
		yield return 0;

		SetVisible(false);

		animCounter_ = 0;
		state_ = State.Anim;
	}

	void Update()
	{
		switch (state_)
		{
			case State.Idle: 
				break;

			case State.Anim:
				// The counter rises by 100 per second and stops at 90, so the fade takes about 0.9
				// seconds. At 60 fps each frame adds roughly 1.67.
				animCounter_ += Time.deltaTime * 100;
				if (90 < animCounter_)
				{
					animCounter_ = 90;
					state_ = State.Finish;
				}

				float alpha = CommonUtility.MySin(CommonUtility.Ragian(animCounter_));
				SetAlpha(alpha);

				break;

			case State.Finish:
				// Finish lasts one frame. The alpha keeps the value computed at the cap.
				state_ = State.Idle;
				break;
		}
	}

	public void SetVisible(bool _visible)
	{
		// The null guard is only here; SetAlpha itself assumes lineSprite_ is set.
		if (!lineSprite_) return;

		SetAlpha(_visible ? 1 : 0);
	}

	void SetAlpha(float _alpha)
	{
		Color color = lineSprite_.color;
		color.a = _alpha;
		lineSprite_.color = color;
	}

	public void SetType(LineType _lineType, Evolution.EvolutionType _type)
	{
		lineType_ = _lineType;
		type_ = _type;

		string spriteName = LineSpriteTable[_type][(int)lineType_];

		// Overlapping lines draw the higher depth on top: Possible 24, Current 23, Versed 22,
		// Close 21, NotOpen 20.
		int depth = 20;
		switch (type_)
		{
			case Evolution.EvolutionType.Current:
				depth = 23;
				break;

			case Evolution.EvolutionType.Versed:
				depth = 22;
				break;

			case Evolution.EvolutionType.Possible:
				depth = 24;
				break;

			case Evolution.EvolutionType.NotOpen:
				depth = 20;
				break;

			case Evolution.EvolutionType.Close:
				depth = 21;
				break;
		}

		lineSprite_.spriteName = spriteName;
		lineSprite_.depth = depth;
	}

	public void SetKeepOout()
	{
		if (keepOutImage_)
		{
			// The keep-out image shows only for Close lines and is hidden for any other type.
			keepOutImage_.gameObject.SetActive(type_ == Evolution.EvolutionType.Close);
		}
	}

	public static IEnumerator CreateLine(
		GameObject _parent, GameObject _prefab, 
		CmpEvolutionUnitCard _baseCard, CmpEvolutionUnitCard _nextCard,
		System.Action<List<CmpUIEvolutionLine>> _callback)
	{
		yield return 0;

		var myCmpCard = _baseCard;
		// Both points are card positions plus anchor offsets in the parent's space: the base
		// card's right edge and the next card's left edge.
		var rightPos = myCmpCard.transform.localPosition + myCmpCard.rightAnchor_.localPosition;
		var cmpCard = _nextCard;
		var leftPos = cmpCard.transform.localPosition + cmpCard.leftAnchor_.localPosition;
		var diff = leftPos - rightPos;

		List<CmpUIEvolutionLine> lineList = new List<CmpUIEvolutionLine>();

		GameObject objLeft = NGUITools.AddChild(_parent, _prefab);
		var lineLeftPos = rightPos;
		// With rightPos.x 0 and leftPos.x 200, diff.x is 200, so the left piece sits at x 50 with
		// a width of 100.
		lineLeftPos.x += diff.x / 2 / 2;
		objLeft.transform.localPosition = lineLeftPos;
		CmpUIEvolutionLine cmpLeftLine = objLeft.GetComponent<CmpUIEvolutionLine>();
		lineList.Add(cmpLeftLine);
		cmpLeftLine.SetType(CmpUIEvolutionLine.LineType.Left, _nextCard.type_);
		UIWidget lineLeftWidget = cmpLeftLine.uiWidget_;
		lineLeftWidget.width = Mathf.FloorToInt( diff.x / 2 );

		yield return 0;

		// The center piece is added only when the cards differ in height by more than 100. It
		// starts at the horizontal midpoint with a Left pivot, and its width is |diff.y| + 8, so a
		// diff.y of -150 gives 158.
		if (100f < Mathf.Abs(diff.y))
		{
			GameObject objCenter = NGUITools.AddChild(_parent, _prefab);
			CmpUIEvolutionLine cmpCenterLine = objCenter.GetComponent<CmpUIEvolutionLine>();
			lineList.Add(cmpCenterLine);
			cmpCenterLine.SetType(CmpUIEvolutionLine.LineType.Center, _nextCard.type_);
			var lineCenterWidget = cmpCenterLine.uiWidget_;

			lineCenterWidget.pivot = UIWidget.Pivot.Left;
			lineCenterWidget.width = Mathf.FloorToInt(10f < Mathf.Abs(diff.y) ? Mathf.Abs(diff.y) + 8 : 8);
			var lineCenterPos = rightPos;
			lineCenterPos.x += diff.x / 2;
			objCenter.transform.localPosition = lineCenterPos;
			objCenter.transform.localRotation = CommonUtility.TransfromRotation(0, 0, -90);

			yield return 0;
		}

		GameObject objRight = NGUITools.AddChild(_parent, _prefab);
		var lineRightPos = leftPos;

		// For the same example, the right piece sits at x 200 - (100 - 50) = 150 with a width of
		// 100, which meets the left piece at the midpoint.
		lineRightPos.x -= diff.x / 2 - (diff.x / 2 / 2);
		objRight.transform.localPosition = lineRightPos;
		CmpUIEvolutionLine cmpRightLine = objRight.GetComponent<CmpUIEvolutionLine>();
		lineList.Add(cmpRightLine);
		cmpRightLine.SetType(CmpUIEvolutionLine.LineType.Right, _nextCard.type_);
		// Only the right piece can show the keep-out image.
		cmpRightLine.SetKeepOout();
		UIWidget lineRightWidget = cmpRightLine.uiWidget_;
		lineRightWidget.width = Mathf.FloorToInt(diff.x / 2);

		yield return 0;

		// The callback receives two or three pieces, in left, center, right order.
		if (_callback != null) _callback(lineList);
	}
}
