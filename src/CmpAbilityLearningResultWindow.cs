/*
 * Shows a window announcing one or more learned abilities, run frame by frame by a state machine
 * in Update. SetData builds the message, resets the counters and arrows, and starts Open, where a
 * black sprite fades in over one second before a gauge prefab is spawned. The gauge's end callback
 * moves the window to TextDraw. There SetText reveals characters on a timer, or all at once on a
 * tap, and switches to Stop when the text runs out. A tap in Stop starts Close, which fades out,
 * calls finishedDelegate_, destroys the gauge and hides the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class CmpAbilityLearningResultWindow : MonoBehaviour
{
	/// <summary>
	/// Phases in the order Update walks through them; Update does nothing in Null, and OpenGauge
	/// only waits for gaugeEnd.
	/// </summary>
	public enum Statu
	{
		Null,

		Open,
		OpenGauge,
		TextDraw,
		Stop,
		Close,
	}

	public delegate void FinishedDelegate();

	private const int stringMax_ = 25;	// 折り返すストリングの数

	public FinishedDelegate finishedDelegate_ = null;

	public UILabel label_text_ = null;
	public UILabel label_Arrow_ = null;
	public UI2DSprite sp_black_ = null;
	public GameObject gauge_ = null;

	public UISprite textTopArrow_ = null;

	/// <summary>
	/// One timer shared by every phase; each phase change and each SetText call restarts it with
	/// SetTime, so each interval counts from the last change.
	/// </summary>
	private TimeKeeper time_ = new TimeKeeper();

	private CmpGaugeManager cmpGaugeScript_ = null;

	/// <summary>
	/// breakCount_ counts lines started below the first and is used to place arrows vertically;
	/// stringCount_ counts characters on the current line for wrapping.
	/// </summary>
	private int breakCount_ = 0;
	private int stringCount_ = 0;
	private bool setAllTextFlag_ = false;

	/// <summary>
	/// drawTextAll_ is the unshown text with its △ line markers, drawText_ is the shown part, and
	/// alphaText_ is the unshown text without markers; SetText consumes drawTextAll_ and alphaText_
	/// in step.
	/// </summary>
	private string drawTextAll_ = string.Empty;
	private string drawText_ = string.Empty;
	private string alphaText_ = string.Empty;

	private Statu statu_ = Statu.Null;

	/// <summary>
	/// Arrow sprites cloned from textTopArrow_ for each line after the first; the next SetData
	/// destroys them.
	/// </summary>
	private List<GameObject> arrowList_ = new List<GameObject>();

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
		switch (statu_)
		{
			case Statu.Open:
				// Fade in: alpha is one minus the time left in a one-second window.
				sp_black_.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - (float)time_.GetTimeLeftSeconds(1.0f));

				if (time_.CheckPassageSeconds(1.0f) == true)
				{
					sp_black_.color = Color.white;
					time_.SetTime();

					// The gauge is parented to the black sprite, and its end callback is what
					// moves the window on to TextDraw.
					GameObject obj = Object.Instantiate(gauge_) as GameObject;
					obj.transform.parent = sp_black_.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;
					cmpGaugeScript_ = obj.GetComponent<CmpGaugeManager>();

					cmpGaugeScript_.SetData(new CmpGaugeManager.EndGauge(gaugeEnd));

					statu_ = Statu.OpenGauge;

					SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.LV_UP1;
					Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));
				}
				break;
			case Statu.OpenGauge:
				break;

			// 文字の更新
			case Statu.TextDraw:
				if (setAllTextFlag_ == false)
				{
					// Shows one character every 0.08 seconds; a tap or click before then shows all
					// the remaining text at once.
					if (time_.CheckPassageSeconds(0.08f) == true)
					{
						SetText(1);	// 一文字表示
					}
					else if (Input.touchCount > 0)
					{
						var touchEvent = Input.GetTouch(0); // 最初のタッチ

						if (touchEvent.phase == TouchPhase.Began)
						{
							SetText(0); // 全て表示
						}
					}
					else if (Input.GetMouseButtonDown(0))
					{
						SetText(0); // 全て表示
					}
				}
				break;
			case Statu.Stop:
				if (Input.touchCount > 0)
				{
					var touchEvent = Input.GetTouch(0); // 最初のタッチ

					if (touchEvent.phase == TouchPhase.Began) // 最初に触れた場合
					{
						statu_ = Statu.Close;
						time_.SetTime();

						PlayEndSE();
					}
				}
				else if (Input.GetMouseButtonDown(0))
				{
					statu_ = Statu.Close;
					time_.SetTime();

					PlayEndSE();
				}

				// Blinks the continue arrow by toggling it every half second while waiting for the
				// tap.
				if (time_.CheckPassageSeconds(0.5) == true)
				{
					label_Arrow_.gameObject.SetActive(!label_Arrow_.gameObject.activeSelf);
					time_.SetTime();
				}
				break;
			case Statu.Close:
				// Fade out mirrors Open: alpha equals the time left, so it falls over one second.
				sp_black_.color = new Color(1.0f, 1.0f, 1.0f, (float)time_.GetTimeLeftSeconds(1.0f));

				if (time_.CheckPassageSeconds(1.0f) == true)
				{
					sp_black_.color = Color.clear;

					statu_ = Statu.Null;

					if (finishedDelegate_ != null)
					{
						finishedDelegate_();
					}

					Destroy(cmpGaugeScript_.gameObject);

					this.gameObject.SetActive(false);
				}
				break;
		}
	}

	// AllInOnePartyAbilityDataを設定
	public void SetData(AllInOnePartyAbilityData _getAbility)
	{
		AllInOnePartyAbilityData[] allData = new AllInOnePartyAbilityData[1];
		allData[0] = _getAbility;

		SetData(allData);
	}

	// AllInOnePartyAbilityDataを設定
	public void SetData(AllInOnePartyAbilityData[] _getAllAbility)
	{
		string text = string.Empty;
		float lineWidth = 0.0f;

		// 文章を作成
		for (int i = 0; i < _getAllAbility.Length; i++)
		{
			// Each ability gets one line that begins with the △ marker, which SetText later
			// replaces with an arrow sprite.
			string learningText = "△[能力名【" + _getAllAbility[i].master_.name_ + "】のラーニング完了]";

			float width = CmpAdventureMainWindowText.GetTextSize(learningText, label_text_.fontSize).x;

			if (width > lineWidth)
			{
				lineWidth = width;
			}

			text += learningText;

			if (i < _getAllAbility.Length - 1)
			{
				text += "\n";
			}
		}

		// 座標調整
		label_text_.text = string.Empty;
		label_text_.pivot = UIWidget.Pivot.Left;
		label_text_.SetDimensions(label_text_.width, 50);
		label_text_.transform.localPosition = new Vector2(label_text_.transform.localPosition.x, 0.0f);

		alphaText_ = text;

		// alphaText_ differs from drawTextAll_ only by the missing △ characters, so once a leading
		// △ is dropped from drawTextAll_, both strings start with the same character.
		alphaText_ = alphaText_.Replace("△", string.Empty);

		drawTextAll_ = text;
		drawText_ = string.Empty;

		Vector2 cursorSize = CmpAdventureMainWindowText.GetTextSize(alphaText_, label_text_.fontSize);

		label_Arrow_.gameObject.SetActive(true);
		label_Arrow_.transform.localPosition = new Vector3(lineWidth / 2.0f + (label_Arrow_.width / 2 + 5.0f), -(cursorSize.y / 2.0f) + (label_Arrow_.height / 2 + 5.0f));
		label_Arrow_.gameObject.SetActive(false);

		setAllTextFlag_ = false;

		statu_ = Statu.Open;

		time_.SetTime();

		// オブジェクトを消す
		for (int i = 0; i < arrowList_.Count; i++)
		{
			Object.Destroy(arrowList_[i]);
		}

		textTopArrow_.gameObject.SetActive(false);

		// リストを空にする
		arrowList_.Clear();

		breakCount_ = 0;
		stringCount_ = 0;

		this.gameObject.SetActive(true);
	}

	// 文字を出す
	private void SetText(int _numWord)
	{
		int num = 0;

		// Zero means show everything. Turning it into -1 means num never equals it, because num
		// only grows for positive counts, so the loop ends only at the break when the text is used
		// up.
		_numWord = _numWord == 0 ? -1 : _numWord;

		while (num != _numWord)
		{
			if (drawTextAll_[0] == '\n')
			{
				breakCount_++;

				stringCount_ = 0;
			}
			else
			{
				// Wraps when a line holds more than stringMax_ characters: with 25, a newline goes
				// in before the 27th character, and breakCount_ moves later arrows down one line.
				if (stringCount_ > stringMax_)
				{
					drawText_ += '\n';

					breakCount_++;

					stringCount_ = 0;
				}
			}

			// 文字削除
			if (drawTextAll_ [0] == '△')
			{
				// The first marker uses the scene's own arrow, placed left of the label's first
				// line. Later markers get clones, each lowered by fontSize plus spacingY for every
				// breakCount_. The full text is set before the pivot switches to TopLeft, so the
				// pivot change works from the full text's size.
				if (textTopArrow_.gameObject.activeInHierarchy == false)
				{
					label_text_.text = alphaText_;
					label_text_.pivot = UIWidget.Pivot.TopLeft;
					label_text_.text = string.Empty;

					textTopArrow_.gameObject.SetActive(true);

					textTopArrow_.transform.localPosition = new Vector3(label_text_.transform.localPosition.x - textTopArrow_.localSize.x, label_text_.transform.localPosition.y - label_text_.fontSize / 2, 0.0f);
				}
				else
				{
					GameObject obj = Object.Instantiate(textTopArrow_.gameObject) as GameObject;
					obj.transform.parent = textTopArrow_.transform.parent;
					obj.transform.localScale = Vector3.one;
					UISprite sprArrow = obj.GetComponent<UISprite>();
					arrowList_.Add(obj);

					sprArrow.transform.localPosition = new Vector3(label_text_.transform.localPosition.x - sprArrow.localSize.x, label_text_.transform.localPosition.y - label_text_.fontSize / 2 - (label_text_.fontSize + label_text_.spacingY) * breakCount_, 0.0f);
				}

				drawTextAll_ = drawTextAll_.Remove(0, 1);
			}

			// The '\n' that ends an ability line is copied into drawText_ as well; breakCount_
			// already counted it above.
			drawText_ += alphaText_[0];

			alphaText_ = alphaText_.Remove(0, 1);
			drawTextAll_ = drawTextAll_.Remove(0, 1);

			stringCount_++;

			// The unshown remainder stays in the label inside an NGUI colour tag, so the label
			// keeps its full-text layout while characters are revealed.
			label_text_.text = drawText_ + "[00000000]" + alphaText_ + "[-]";

			// フルで書かれていたら
			if (drawTextAll_.Length <= 0)
			{
				label_Arrow_.gameObject.SetActive(true);

				setAllTextFlag_ = true;

				statu_ = Statu.Stop;

				time_.SetTime();

				label_text_.text = drawText_;

				label_Arrow_.transform.localPosition = new Vector3(label_text_.transform.localPosition.x + label_text_.localSize.x + (label_Arrow_.localSize.x / 2.0f), label_text_.transform.localPosition.y - (textTopArrow_.localSize.y / 2.0f) - ((label_text_.fontSize + label_text_.spacingY) * breakCount_), label_Arrow_.transform.localPosition.z);

				break;
			}

			if (_numWord >= 1)
			{
				num++;
			}
		}

		// The text sound plays once per call, not once per character, and the timer restarts so
		// the next character waits another 0.08 seconds.
		SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.TEXT;
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));

		time_.SetTime();
	}

	// 終わったときに音を鳴らす
	private void PlayEndSE()
	{
		SoundResource.SE_COMMON_TYPE se = SoundResource.SE_COMMON_TYPE.BUTTON;
		Singleton<SoundManager>.instance.Play(SoundType.SE, SoundResource.CommonSE(se));
	}

	// ゲージ終わり
	private void gaugeEnd()
	{
		statu_ = Statu.TextDraw;
	}
}
