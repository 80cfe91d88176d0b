/*
 * Plays a short animated emotion icon on a UI2DSprite while an emotion pattern is set. SetEmotion
 * restores the position and X scale saved in Start, loads the icon and picks a per-stage duration.
 * Update then runs Move each frame; Move tweens rotation or vertical scale stage by stage, using
 * ExeEmotion as the shared timer that moves to the next stage or ends the effect. At the end
 * emotionPat_ returns to None and the main component's NextExe is called, so mainPath must have
 * been called before SetEmotion or any animation finishes. CleanScreen clears the sprite and puts
 * the icon back at its start position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CmpAdventureEmotion : MonoBehaviour
{
	//感情の画像を入れるファイル先
	private const string emotionPath_ = "Image/Sprite/AdventureParts/";

	//メインのクラスポインタ
	private CmpAdventureMain cmpMain_;

	//感情パターンの種類
	public enum EMOTIONPAT : int
	{
		None = 0,

		Sweat = 1,
		Heart,     //ハート
		Hazy,      //もやもや
		Surprised, //びっくり
		Question,  //はてなマーク
		Anger,     //怒りマーク
		Tear,      //泣く
		Inspiration,//ひらめき
		Note,//音符
	}

	//現在の感情
	private EMOTIONPAT emotionPat_;

	//セクシーだよスプライト
	public UI2DSprite nowSprite_;

	//セクシーだよの座標
	private Vector2 normalPos_;

	//通常のランスプライトのX座標の大きさ
	private float nomalXScale_;

	//物理演算コンポーネント
	public Rigidbody2D rigidbody2D_;

	//現在実行中のアフェクト処理
	private int nowExe_;

	//実行時間
	private float actionStartTime_;

	//エフェクトの実行終了時間
	private float second_;

	//初期化処理
	void Start()
	{
		//感情、なし
		emotionPat_ = EMOTIONPAT.None;

		//セクシーだよ
		nowSprite_ = GetComponent<UI2DSprite>();

		//物理演算コンポーネント
		rigidbody2D_ = GetComponent<Rigidbody2D>();

		//座標
		normalPos_ = new Vector2(transform.localPosition.x, transform.localPosition.y);

		//ランXの大きさ
		nomalXScale_ = transform.localScale.x;

		//現在のエフェクト
		nowExe_ = 0;

		//実行時間
		actionStartTime_ = 0.0f;

		// Default per-stage duration in seconds, read by ExeEmotion; SetEmotion sets it again for
		// each pattern.
		second_ = 0.5f;
	}

	//更新処理
	void Update() { if (emotionPat_ != EMOTIONPAT.None) { Move(); } }

	//動き
	private void Move()
	{
		// Starts from the current transform so a stage that changes nothing writes the same values
		// back; X scale is always forced to the value saved in Start.
		Vector2 pos = transform.localPosition;
		Vector2 scale = new Vector2(nomalXScale_, transform.localScale.y);
		Vector3 rota = transform.eulerAngles;

		switch (emotionPat_)
		{
			case EMOTIONPAT.Sweat: break;

			case EMOTIONPAT.Heart://ハート
				switch (nowExe_)
				{
					// Heart uses second_ = 0.05, and Lerp clamps t: stage 0 reaches -10 degrees at
					// 0.025 s and holds, stage 1 swings -10 to 10 over 0.05 s, stage 2 returns to
					// 0 by 0.025 s, so the whole wobble takes about 0.15 s.
					case 0:
						if (ExeEmotion(false))
						{ rota = new Vector3(0.0f, 0.0f, -10.0f); }
						else
						{ rota = new Vector3(0.0f, 0.0f, Mathf.Lerp(0.0f, -10.0f, (actionStartTime_ / (second_ / 2)))); }
						break;
					case 1:
						if (ExeEmotion(false))
						{ rota = new Vector3(0.0f, 0.0f, 10.0f); }
						else
						{ rota = new Vector3(0.0f, 0.0f, Mathf.Lerp(-10.0f, 10.0f, (actionStartTime_ / (second_)))); }
						break;
					case 2:
						if (ExeEmotion(true))
						{ rota = new Vector3(0.0f, 0.0f, 0.0f); }
						else
						{ rota = new Vector3(0.0f, 0.0f, Mathf.Lerp(10.0f, 0.0f, (actionStartTime_ / (second_ / 2)))); }
						break;
				}
				break;

			case EMOTIONPAT.Hazy://もやもや
				break;
			case EMOTIONPAT.Surprised://ビックリ
				switch (nowExe_)
				{
					// Grows the icon upward from its bottom pivot, Y scale 0 to 1 over second_
					// (0.1 s). On the last frame it switches to a centre pivot, unfreezes the body
					// and pushes it up with a force of 600.
					case 0:
						if (ExeEmotion(false))
						{
							scale = new Vector2(nomalXScale_, 1.0f);
							rigidbody2D_.constraints = RigidbodyConstraints2D.None;
							nowSprite_.pivot = UIWidget.Pivot.Center;
							pos = normalPos_;
							rigidbody2D_.AddForce(Vector2.up * 600.0f);
						}
						else
						{ scale = new Vector2(nomalXScale_, Mathf.Lerp(0.0f, 1.0f, (actionStartTime_ / (second_)))); }
						break;
					case 1:
						// This stage does not use ExeEmotion; it waits until the body has come
						// back below the saved height, then snaps there, freezes Y and ends the
						// effect itself.
						if (transform.localPosition.y < normalPos_.y)
						{
							pos = normalPos_;
							rigidbody2D_.constraints = RigidbodyConstraints2D.FreezePositionY;
							emotionPat_ = EMOTIONPAT.None;
							cmpMain_.NextExe();
							actionStartTime_ = 0.0f;
						}
						break;
				}
				break;
			case EMOTIONPAT.Question://はてな
				switch (nowExe_)
				{
					case 0:
						if (ExeEmotion(false))
						{
							scale = new Vector2(nomalXScale_, 1.0f);
							rigidbody2D_.constraints = RigidbodyConstraints2D.None;
							nowSprite_.pivot = UIWidget.Pivot.Center;
							pos = normalPos_;
							rigidbody2D_.AddForce(Vector2.up * 600.0f);
						}
						else
						{ scale = new Vector2(nomalXScale_, Mathf.Lerp(0.0f, 1.0f, (actionStartTime_ / (second_)))); }
						break;
					case 1:
						if (transform.localPosition.y < normalPos_.y)
						{
							pos = normalPos_;
							rigidbody2D_.constraints = RigidbodyConstraints2D.FreezePositionY;
							emotionPat_ = EMOTIONPAT.None;
							cmpMain_.NextExe();
							actionStartTime_ = 0.0f;
						}
						break;
				}
				break;
			case EMOTIONPAT.Anger://怒り
				break;
			case EMOTIONPAT.Tear://泣く
				break;
			case EMOTIONPAT.Inspiration://ひらめき
				break;

			case EMOTIONPAT.Note://音符
				break;
		}

		//ポジション、スケール、回転
		transform.localPosition = pos;
		transform.eulerAngles = rota;
		transform.localScale = scale;
	}

	//エフェクト処理
	private bool ExeEmotion(bool _lastFlag)
	{
		// Adds frame time until second_ is reached. A middle stage then moves to the next stage;
		// the last stage ends the effect and hands control back to the main component. The timer
		// is reset either way, and true is returned only on that frame so the caller can snap to
		// the final value.
		actionStartTime_ += Time.deltaTime;

		if (actionStartTime_ >= second_)
		{
			if (_lastFlag)
			{
				emotionPat_ = EMOTIONPAT.None;
				cmpMain_.NextExe();
			}
			else
			{ nowExe_++; }

			actionStartTime_ = 0.0f;

			return true;
		}

		return false;
	}

	//感情をセットする
	public void SetEmotion(int _emoPat)
	{
		// Values above 9 become None. None has no case below, so it falls to default and NextExe
		// is called at once; negative values reach default too.
		if (_emoPat > 9)
		{ _emoPat = 0; }

		//感情を変数に格納
		emotionPat_ = (EMOTIONPAT)(_emoPat);

		//現在のエフェクト
		nowExe_ = 0;

		//セクシー君を原点に戻す
		nowSprite_.pivot = UIWidget.Pivot.Center;
		// Every call resets pivot, position, scale and rotation first, so a new emotion never
		// starts from where the previous one stopped.
		transform.localPosition = normalPos_;
		transform.localScale = new Vector2(nomalXScale_, 1.0f);

		//回転
		transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

		second_ = 0.5f;

		//セクシーだよの画像を指定
		switch (emotionPat_)
		{
			case EMOTIONPAT.Sweat: break;

			case EMOTIONPAT.Heart:	//ハート
				nowSprite_.sprite2D = ResourceLoader.instance.LoadSprite(RCATEGORY.Adventure, emotionPath_ + "heart");
				nowSprite_.pivot = UIWidget.Pivot.Bottom;
				second_ = 0.05f;
				break;

			case EMOTIONPAT.Hazy:	//もやもや
				break;

			case EMOTIONPAT.Surprised://ビックリ
				nowSprite_.sprite2D = ResourceLoader.instance.LoadSprite(RCATEGORY.Adventure, emotionPath_ + "surprised");
				nowSprite_.pivot = UIWidget.Pivot.Bottom;
				// Surprised and Question start flat (Y scale 0) so that stage 0 of Move can grow
				// them upward from the bottom pivot.
				transform.localScale = new Vector2(nomalXScale_, 0.0f);
				second_ = 0.1f;
				break;
			case EMOTIONPAT.Question://はてな
				nowSprite_.sprite2D = ResourceLoader.instance.LoadSprite(RCATEGORY.Adventure, emotionPath_ + "question");
				nowSprite_.pivot = UIWidget.Pivot.Bottom;
				transform.localScale = new Vector2(nomalXScale_, 0.0f);
				second_ = 0.1f;
				break;

			case EMOTIONPAT.Anger:	//怒り
				break;

			case EMOTIONPAT.Tear:	//泣く
				break;

			case EMOTIONPAT.Inspiration:	//ひらめき
				break;

			case EMOTIONPAT.Note:	//音符
				nowSprite_.sprite2D = ResourceLoader.instance.LoadSprite(RCATEGORY.Adventure, emotionPath_ + "note");
				break;

			default:
				cmpMain_.NextExe();
				break;
		}
	}

	//画面を切る
	public void CleanScreen()
	{
		// Setting None stops Move on the next Update; the colour goes back to opaque white and the
		// sprite is removed.
		emotionPat_ = EMOTIONPAT.None;
		nowSprite_.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		nowSprite_.sprite2D = null;

		Vector3 pos = new Vector3(normalPos_.x, normalPos_.y, 0.0f);
		transform.localPosition = pos;
	}
	//メインクラスポインタを設定
	public void mainPath(CmpAdventureMain _cmpMain) { cmpMain_ = _cmpMain; }
}
