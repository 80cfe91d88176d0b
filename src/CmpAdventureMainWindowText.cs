/*
 * Reveals adventure-scene text in a Unity UI Text one character at a time, turning inline tags for
 * font size, colour and the player's name into rich-text markup. mainPath must be called first: it
 * stores the CmpAdventureMain owner, resets state and captures the default layout. Debag_NextPage
 * loads a page and clears setWindowFlag_, so Update runs the ExeWindow opening animation, which
 * then calls StartMainText to pick a layout from exeTextType_. After that, Update calls
 * DrawMainText, which has SetMainText reveal one character per oneDrawWordTime_ milliseconds.
 * SetMainText handles wrapping, tag conversion and tag closing, and calls NextExe on the owner
 * when the text runs out; TapScreen can finish a page early.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アドベンチャーパートのメインテキスト ウィンドウ
/// </summary>
public class CmpAdventureMainWindowText : MonoBehaviour
{
	// 一文字描画する時間(ミリ秒)
	private int oneDrawWordTime_ = 100;

	// 一度に描画する文字数
	private const int oneDrawNumWord_ = 1;

	// 改行を探す
	private bool oneLineSearch = true;

	// ウィンドウのタイプ
	public enum WINDOWPAT
	{
		/// <summary>
		/// Each value encodes two things: value / 4 picks the opening-effect family in ExeWindow (0
		/// Normal, 1 Emphasis, 2 Heart) and value % 4 picks the placement (0 _L, 1 _R, 2 _Both, 3
		/// _Outsider). For example, Heart_L = 8 gives family 2 and placement 0. Entries with value
		/// % 4 == 0 are drawn with a mirrored x scale and the unnegated default x position.
		/// </summary>
		Normal_L = 0,
		Normal_R,
		Normal_Both,
		Normal_Outsider,
		Emphasis_L,
		Emphasis_R,
		Emphasis_Both,
		Emphasis_Outsider,
		Heart_L,
		Heart_R,
		Heart_Both,
		Heart_Outsider,
	};

	// プレイヤーの名前
	private string playerName_;

	// ウィンドウ情報
	private WINDOWPAT windowType_;

	// 特殊なテキスト処理のタイプ
	private int exeTextType_;

	// テキストを一瞬で描画させる
	private bool textDrawMoment_;

	// スキップ出来る回数
	private int skipPossibleCount_;

	// 文字が描画されていない
	private bool textUpdating_;

	// 文字の描画時間
	private float wordDrawStartTime_;

	// テキストを描画し終わったか
	private bool setAllTextFlag_;

	// ウィンドウの準備が出来た
	private bool setWindowFlag_;

	// 現在描画されている文字の全て
	private string drawText_;

	// 描画する文字の残り
	private string allText_;

	// ここまで描画した文字
	private string temporarySaveText_;

	// ノベルテキストの後ろ側に色を使わず文字描画
	private string alphaZeroText_;

	// 文字のフォントサイズを変えてるか
	private int textFontSizeChanged_;

	// 文字の色を変えてるか
	private int textFontColorChanged_;

	// そのときのテキストカラー
	private string temporaryNowColorName_;

	// そのときのフォントサイズ
	private int temporaryNowFontSize_;

	// 何行目か
	private int lineNumWord_;

	// そのときの行で一番大きいフォントサイズ
	private int lineMaxFontSize_;

	// 高さ全体の長さ;
	private float allLineHeight_;

	// 最後の行の横幅
	private float lastLineWidht_;

	// 現在の行目の文字数
	private int nowNumWord_;

	// 文字描画object
	public Text mainText_;

	// ウィンドウ画像
	public UISprite windowSprite_;

	// ノベルテキスト背景画像
	public GameObject objNovelBackGround_;

	// 次のテキストに行く画像
	public CmpAdventureNextIcon nextTextIcon_;

	// 場所文字の名前window
	public UISprite spritePlaceNameWindow_;

	// キャラステートテキストwindow
	public GameObject objCharStateWindow_;

	// カメラのサイズ
	private Vector2 cameraSize_;

	// ウィンドウのサイズ
	private Vector2 windowSize_;

	// 初期テキストのサイズ
	private Vector2 defaultTextSize_;

	// 初期テキストウィンドウの位置
	private Vector2 defaultTextWindowPoa_;

	// 初期テキストの位置
	private Vector3 defaultTextPos_;

	// 初期テキストNext画像の位置
	private Vector2 defaultNextTextIcoPos_;

	// ノーマルフォントサイズ
	private int fontSize_Normal_;

	// 大きいフォントサイズ
	private int fontSize_Big_;

	// 小さいフォントサイズ
	private int fontSize_Small_;

	// 特殊文字
	private const string textFontSize_Normal_ = "[fs:n]";
	/// <summary>
	/// The size tags map to fontSize_Normal_, fontSize_Big_ and fontSize_Small_ (30, 35 and 25
	/// after Init). They are also the only tags that SearchLineNumWord and SearchLineMaxFontSize
	/// use when measuring lines.
	/// </summary>
	private const string textFontSize_Big_ = "[fs:b]";
	private const string textFontSize_Small_ = "[fs:s]";
	/// <summary>
	/// Colour tags become Unity rich-text color tags named black, red, blue, white and green, and
	/// they play no part in line measuring.
	/// </summary>
	private const string textFontColor_Black_ = "[fc:bla]";
	private const string textFontColor_Red_ = "[fc:red]";
	private const string textFontColor_Blue_ = "[fc:blu]";
	private const string textFontColor_White_ = "[fc:whi]";
	private const string textFontColor_Green_ = "[fc:gre]";
	/// <summary>
	/// The player-name tag is never turned into markup while drawing. SetMainText and the measuring
	/// passes splice playerName_ back into the text in its place, so the name is revealed and
	/// measured character by character.
	/// </summary>
	private const string textPlayerName_ = "[player:name]";

	// アドベンチャーmain
	private CmpAdventureMain cmpMain_;

	/// <summary>
	/// Left empty; all setup happens in mainPath, which the owning CmpAdventureMain must call
	/// before a page is shown.
	/// </summary>
	void Start( ) {
	}

	// 初期化
	private void Init( ) {
		// Camera height is fixed at 720 and the width follows the screen aspect; for example, a
		// 2436x1125 screen gives 720 * 2436 / 1125 ≈ 1559. The novel, title, place and
		// character-state layouts are all derived from this size.
		this.cameraSize_ = new Vector2( 1280.0f, 720.0f );
		float horizontalSize = this.cameraSize_.y * Screen.width / Screen.height;
		this.cameraSize_.x = horizontalSize;

		this.windowSize_ = new Vector2( 734, 304 );

		// These sizes are applied for the normal, big and small tags; the normal size is also the
		// fallback when a measured span has no size tag.
		this.fontSize_Normal_ = 30;
		this.fontSize_Big_    = 35;
		this.fontSize_Small_  = 25;

		this.windowType_         = WINDOWPAT.Normal_L;
		this.exeTextType_        = 0;
		this.textDrawMoment_     = false;
		this.skipPossibleCount_  = 0;
		this.textUpdating_       = false;
		// Starts as ready, so Update goes straight to DrawMainText, which does nothing until
		// StartMainText sets textUpdating_.
		this.setWindowFlag_      = true;
		this.setAllTextFlag_     = false;
		this.drawText_           = string.Empty;
		this.allText_            = string.Empty;
		this.alphaZeroText_      = string.Empty;
		this.temporarySaveText_  = string.Empty;
		this.temporaryNowColorName_ = string.Empty;
		this.temporaryNowFontSize_  = 0;
		this.lineNumWord_        = 0;
		this.lineMaxFontSize_    = 0;
		this.allLineHeight_      = 0;
		this.lastLineWidht_      = 0;
		this.nowNumWord_         = 0;
		this.textFontSizeChanged_  = 0;
		this.textFontColorChanged_ = 0;

		// Holds a millisecond TickCount here, but ExeWindow reuses the same field as an
		// elapsed-seconds counter after Debag_NextPage sets it to zero.
		this.wordDrawStartTime_ = Environment.TickCount;

		this.windowSprite_.spriteName = string.Empty;
	}

	// Update
	private void Update( ) {
		// ウィンドウの準備が出来てない
		if ( !this.setWindowFlag_ ) {
			// ウィンドウ準備をする
			this.ExeWindow( );
		}
		else {
			// Once all text is set, Update stops calling DrawMainText until StartMainText clears
			// the flag for the next page.
			if ( !this.setAllTextFlag_ ) {
				this.DrawMainText( );
			}
		}
	}

	// ウィンドウ準備を始める
	private void ExeWindow( ) {
		// 描画されてる時間％
		float drawTime = Mathf.Lerp( 0.0f, 1.0f, this.wordDrawStartTime_ / 0.2f );

		// Dividing by 4 selects the family from the WINDOWPAT encoding. Normal windows add a whole
		// 1 to the seconds counter, so with deltaTime it passes the 0.5 threshold on the first
		// call and the window appears at once.
		switch ( (int)this.windowType_ / 4 ) {
			// 右左上下の文字が描画される
			case 0:
				this.wordDrawStartTime_++;
				break;

			// ウィンドウが横に広がり描画される
			case 1:
				// drawTime is wordDrawStartTime_ / 0.2 clamped to 0..1, so the scale grows from 0
				// to full over the first 0.2 s. x is negated for _L placements to keep them
				// mirrored; for example, at 0.1 s an Emphasis_L window has scale (-0.5, 0.5, 0.5).
				this.transform.localScale = new Vector3( drawTime * ( ( ( (int)this.windowType_ % 4 == 0 || (int)this.windowType_ == 0 ) ? -1 : 1 ) ),
														 drawTime,
														 drawTime );
				break;

			// 徐々に描画される
			case 2:
				// Heart windows fade the sprite's alpha in over the same 0.2 s and leave the scale
				// as it was.
				this.windowSprite_.color = new Vector4( 1.0f, 1.0f, 1.0f, drawTime );
				break;
		}
		this.wordDrawStartTime_ += Time.deltaTime;

		// 時間がきたらテキスト描画を始める
		if ( this.wordDrawStartTime_ >= 0.5f ) {
			// After 0.5 s the window is forced to its final state (full alpha, unit scale with _L
			// mirroring), whatever point the animation had reached.
			this.windowSprite_.color = new Vector4( 1.0f, 1.0f, 1.0f, 1.0f  );
			this.transform.localScale = new Vector3( ( ( (int)this.windowType_ % 4 == 0 || (int)this.windowType_ == 0 ) ? -1.0f : 1.0f ),
													 1.0f,
												     1.0f );

			this.setWindowFlag_ = true;
			// Setting the flag before StartMainText makes the next Update take the DrawMainText
			// branch. StartMainText then re-arms the timer in milliseconds.
			this.StartMainText( );
		}
	}

	// テキスト描画開始
	private void DrawMainText( ) {
		// テキスト速度時間処理
		if ( Environment.TickCount >= this.wordDrawStartTime_ + this.oneDrawWordTime_ ) {
			// Both the elapsed oneDrawWordTime_ milliseconds and textUpdating_ are required.
			// textUpdating_ is cleared here and set again at the end of SetMainText, so one reveal
			// step runs per interval; with a speed of 100, a character appears about every 100 ms.
			if ( this.textUpdating_ == true ) {
				this.textUpdating_ = false;

				// 文字更新
				this.SetMainText( oneDrawNumWord_ );

				// 設定されたスピードをリセット
				this.wordDrawStartTime_ = Environment.TickCount;
			}
		}
	}

	// 文字の制御
	// @ _numWord:描画する文字数
	private void SetMainText( int _numWord ) {
		// Rebuilds from temporarySaveText_, which is the markup drawn so far without the closing
		// tags the previous call appended. New characters therefore land inside any size or colour
		// tag that is still open.
		this.drawText_ = this.temporarySaveText_;
		int numWord = 0;
		// A request of 0 means reveal everything: it becomes -1, which numWord never reaches
		// because numWord is only counted for positive requests. The loop then ends only through
		// the break when allText_ runs out.
		_numWord = ( _numWord == 0 ) ? -1 : _numWord;

		// 全ての文字を取る or 一文字取ったら終了
		while ( numWord != _numWord ) {
#region 改行処理

			bool newLineExe = false;

			// テキスト無し
			if ( this.drawText_.Length == 0 ) {
				// An empty drawText_ means the page's first line, so that line is measured as
				// well.
				newLineExe = true;
			}
			else {
				// 改行探さない
				if ( !this.oneLineSearch ) {
					// 一番後ろが改行処理してない
					if ( this.drawText_.Substring( this.drawText_.Length - 1 ).IndexOf( "\n" ) != -1 ) {
						newLineExe = true;
					}
				}
				// 改行探してる
				else {
					// When the count computed by SearchLineNumWord is reached and text remains, a
					// \n is appended unless the last drawn character already is one. IndexOf on
					// that one-character substring returns 0 only for \n. The per-line counter is
					// reset even when no text remains.
					if ( this.nowNumWord_ == this.lineNumWord_ ) {
						if ( this.allText_.Length != 0 ) {
							// これが入るスペースあるならいらない
							if ( this.drawText_.Substring( this.drawText_.Length - 1 ).IndexOf( "\n" ) != 0 ) {
								this.drawText_ += "\n";
							}
							// Once a new line is flagged, it is measured ahead of time.
							// SearchLineNumWord sets lineNumWord_ and lastLineWidht_, and the
							// tallest size tag within those characters is added to allLineHeight_.
							// A transparent '.' at that size is then appended so the row takes
							// that height before its characters appear.
							newLineExe = true;
						}
						this.nowNumWord_ = 0;
					}
				}
			}

			// 改行
			if ( newLineExe ) {
				// 改行探さない
				if ( !this.oneLineSearch ) {
					// 行の文字サイズ一番大きいの取得
					this.lineMaxFontSize_ = SearchLineMaxFontSize( );
				}
				// 改行探してる
				else {
					// 次の行が入るか
					this.SearchLineNumWord( );
					// 行の文字サイズ一番大きいの取得
					this.lineMaxFontSize_ = SearchLineMaxFontSize( this.lineNumWord_ );
					// 大きさ返送
					this.allLineHeight_ += this.lineMaxFontSize_;
				}

				// padding計算
				this.drawText_ += "<size=" + this.lineMaxFontSize_ + "px><color=#00000000>.</color></size>";
			}
#endregion

#region special文字がないかチェック
			// 綴られる文字にspecial文があるかチェック
			while ( this.SpecialText( this.allText_, 0 ) != string.Empty ) {
				// 特殊文字
				string checkString = this.SpecialText( this.allText_, 0 );

				// 特殊文字だけ後ろに送る
				this.allText_ = this.allText_.Remove( 0, checkString.Length );

				// プレイヤーの名前(これだけは特別)
				if ( checkString == textPlayerName_ ) {
					// The name is pushed back onto the front of allText_ instead of being drawn,
					// so the loop reveals it one character at a time.
					this.allText_ = this.playerName_ + this.allText_;
				}
				// その他
				else {
					// Every other tag becomes rich-text markup appended straight to drawText_; it
					// takes no reveal time and is not counted in nowNumWord_.
					this.drawText_ += this.SpecialTextChange( checkString );
				}
			}
#endregion

			// 終わり
			if ( this.allText_.Length == 0 ) {

				// With no characters left the page is complete: the owner is told through NextExe,
				// and setAllTextFlag_ stops Update from calling DrawMainText.
				TraceLogUtility.Log( "MainWindow AllTextSet NextExe" );

				// 一瞬の場合はすぐキー入力処理はできない
				this.cmpMain_.NextExe( );

				this.setAllTextFlag_ = true;

				// メインウィンドウのテキスト一列のみノベルみたいなやつの処理
				if ( this.exeTextType_ >= 0 && this.exeTextType_ <= 3 ) {
#region next画像をウィンドウに置き返送する処理
					// 普通(センター場所)
					if ( this.exeTextType_ == 0 ) {
						// Type 0 uses the icon position captured in mainPath.
						this.nextTextIcon_.transform.localPosition = this.defaultNextTextIcoPos_;
					}
					// ノベルの場合は最後の文字の後ろ
					else {
						Vector2 pos = new Vector2( 0, 0 );
						Vector2 iconSize = this.nextTextIcon_.GetIconSize( );
						switch ( this.exeTextType_ ) {
							// ノーマル
							case 1:
								pos = new Vector2( -( this.mainText_.rectTransform.sizeDelta.x / 2 ) + ( this.lastLineWidht_ + iconSize.x ),
												   -this.allLineHeight_ + this.mainText_.rectTransform.sizeDelta.y / 2 + iconSize.y / 2 );
								break;

							// そのまま
							case 2:
								// Types 2 and 3 are centred horizontally, so only half the
								// last-line width is used. Type 2 keeps the top-based height,
								// while type 3, which is vertically centred, halves the total
								// height instead.
								pos = new Vector2( this.lastLineWidht_ / 2 + iconSize.x,
												   -this.allLineHeight_ + this.mainText_.rectTransform.sizeDelta.y / 2 + iconSize.y / 2 );
								break;

							// 中央
							case 3:
								pos = new Vector2( this.lastLineWidht_ / 2 + iconSize.x,
												   ( -this.allLineHeight_ + iconSize.y ) / 2 );
								break;
						}

						this.nextTextIcon_.transform.localPosition = new Vector3( pos.x,
																				  pos.y,
																				  this.nextTextIcon_.transform.localPosition.z );
					}
					// The icon is shown only for types 0 to 3; title, place and character-state
					// pages finish without it.
					this.nextTextIcon_.SetIconActive( true );
					this.nextTextIcon_.gameObject.SetActive( true );
#endregion
				}
				// Leaves the reveal loop whatever count was requested.
				break;
			}
			else {
				// まず綴られる文字から文字を抜き取る
				this.drawText_ += this.allText_[ 0 ];
				// Each pass moves one character from the remaining text to the drawn text.
				this.allText_ = this.allText_.Remove( 0, 1 );

				// ノベルみたいなやつの処理
				if ( this.exeTextType_ >= 1 && this.exeTextType_ <= 3 ) {
					// Novel types keep alphaZeroText_ as an invisible copy of the remaining text,
					// so the Text component lays out the full page from the start. Leading size
					// open tags are stripped, and only the last one is kept in frontString. An
					// open tag followed directly by its closing tag is dropped entirely.
					string frontString = string.Empty;

					// 文字があるかどうか("<size="があるかどうか)
					while ( this.alphaZeroText_.IndexOf( "<size=" ) == 0 ) {
						int serachPos = this.alphaZeroText_.IndexOf( ">" );
						if ( serachPos == -1 ) {
							break;
						}
						serachPos++;

						frontString = this.alphaZeroText_.Substring( 0, serachPos );
						this.alphaZeroText_ = this.alphaZeroText_.Remove( 0, serachPos );

						// 終了タグあるかどうか
						if ( this.alphaZeroText_.IndexOf( "</size>" ) == 0 ) {
							frontString = string.Empty;
							this.alphaZeroText_ = this.alphaZeroText_.Remove( 0, 7 );
						}
					}

					// Removing the first character keeps the copy aligned with allText_; for
					// example, "<size=35px>ab</size>" becomes "<size=35px>b</size>" after 'a' is
					// revealed.
					this.alphaZeroText_ = this.alphaZeroText_.Remove( 0, 1 );	// 抜き文
					this.alphaZeroText_ = frontString + this.alphaZeroText_;	// 入れ文
				}

				// 一行に入る文字数対象
				this.nowNumWord_++;

				// 綴られる文字の解読を数える
				if ( _numWord >= 1 ) {
					// Counted only for positive requests, so a request of 1 ends the loop after
					// one visible character. Tags and line padding added in the same pass are not
					// counted.
					numWord++;
				}
			}
		}

		// 解読した文字ここまで保存
		this.temporarySaveText_ = this.drawText_;

#region ひとまとまりでシステム抜ける場合終了タグを付けてないので描画するための処理
		// 文字データ作成終わるから終了タグつける
		if ( this.textFontSizeChanged_ != 0 || this.textFontColorChanged_ != 0 ) {
			// どっちも書き換わってた場合はどっち優先で書き換わったとみなして終了タグをつけるかどうか
			if ( this.textFontSizeChanged_ != 0 && this.textFontColorChanged_ != 0 ) {
				// The change counters record opening order: 1 marks the outer tag and 2 marks a
				// tag opened while the other kind was already open. Closing the inner one first
				// keeps the nesting valid; for example, size 1 and colour 2 give </color></size>.
				if ( this.textFontSizeChanged_ < this.textFontColorChanged_ ) {
					this.drawText_ += "</color></size>";
				}
				else {
					this.drawText_ += "</size></color>";
				}
			}
			else {
				// With only one kind open, just that tag is closed.
				if ( this.textFontColorChanged_ == 0 ) {
					this.drawText_ += "</size>";
				}
				else {
					this.drawText_ += "</color>";
				}
			}
		}
#endregion

		// 音楽を鳴らす
		SoundResource.SE_COMMON_TYPE cmType = SoundResource.SE_COMMON_TYPE.TEXT;
		// A text sound plays on every SetMainText call, including a whole-page reveal.
		Singleton<SoundManager>.instance.Play( SoundType.SE, SoundResource.CommonSE( cmType ) );

		// Counts reveal steps for the page; TapScreen needs at least 2 of them before it will
		// skip.
		this.skipPossibleCount_++;

		// 次のテキストを綴る処理
		this.textUpdating_ = true;

		// 表示してるテキスト確認
		this.mainText_.text = this.drawText_;

		// ノベルテキストの後ろ側に色を使わず文字描画
		if ( this.exeTextType_ >= 1 && this.exeTextType_ <= 3 ) {
			if ( this.alphaZeroText_.Length != 0 ) {
				// The unrevealed rest is drawn in fully transparent colour after the visible text.
				// Wrapping and centring are therefore final from the start, and visible characters
				// do not shift as more appear.
				this.mainText_.text = this.mainText_.text + "<color=#00000000>" + this.alphaZeroText_ + "</color>";
			}
		}
	}

	// 次のページ
	public void Debag_NextPage( string _text, int _exePat, int _windowExePat, bool _moment, int _speed ) {

		// ////////////////////////////////////////////////////
		// 初期化

		// Next画像
		this.nextTextIcon_.SetIconActive( false );
		// Hides the next icon, novel background, place-name window and character-state window
		// first. StartMainText re-enables the one its type needs.
		this.nextTextIcon_.gameObject.SetActive( false );

		// 背景
		this.objNovelBackGround_.SetActive( false );

		// エリア名
		this.spritePlaceNameWindow_.gameObject.SetActive( false );

		// キャラステートテキスト
		this.objCharStateWindow_.SetActive( false );

		// A non-empty page resets the drawn text and tag counters and loads the raw text into
		// allText_. _exePat becomes exeTextType_ (0 window text, 1-3 novel alignments, 4 title, 5
		// place, 6/7 character state), _windowExePat becomes the WINDOWPAT, and _speed the
		// milliseconds per character.
		if ( _text != null && _text.Length > 0 ) {
			this.drawText_             = string.Empty;
			this.temporarySaveText_    = string.Empty;
			this.nowNumWord_           = 0;
			this.mainText_.text        = string.Empty;
			this.textFontSizeChanged_  = 0;
			this.textFontColorChanged_ = 0;

			// 綴る文字
			this.allText_            = _text;
			this.skipPossibleCount_  = 0;
			
			// ウィンドウのパターン
			this.windowType_     = (WINDOWPAT)_windowExePat;
			this.exeTextType_    = _exePat;
			this.oneDrawWordTime_ = _speed;
			this.textDrawMoment_  = _moment;
			
			// 次に繋げる
			this.allLineHeight_ = 0;

			// Clearing setWindowFlag_ and zeroing the counter makes the next Update run the
			// ExeWindow animation from 0 s.
			this.setWindowFlag_ = false;
			this.wordDrawStartTime_ = 0.0f;

			// Only type 0 uses a speech-window sprite. Heart types get their own pair of sprites
			// and the other types share another pair; within each pair, _Outsider takes the second
			// sprite. Values outside the enum fall to the default label.
			if ( this.exeTextType_ == 0 ) {
				string kotoba = "window_";

				// 位置によってウィンドウ変更する
				switch ( windowType_ ) {
					case WINDOWPAT.Normal_L:
					case WINDOWPAT.Normal_R:
					case WINDOWPAT.Normal_Both:
					default:
						kotoba += "serif1";
						break;
					case WINDOWPAT.Normal_Outsider:
						kotoba += "serif2";
						break;
					case WINDOWPAT.Heart_L:
					case WINDOWPAT.Heart_R:
					case WINDOWPAT.Heart_Both:
						kotoba += "kokoro1";
						break;
					case WINDOWPAT.Heart_Outsider:
						kotoba += "kokoro2";
						break;
					case WINDOWPAT.Emphasis_L:
					case WINDOWPAT.Emphasis_R:
					case WINDOWPAT.Emphasis_Both:
						kotoba += "serif1";
						break;
					case WINDOWPAT.Emphasis_Outsider:
						kotoba += "serif2";
						break;
				}
				// After the sprite is set, the window is mirrored in x for _L placements. Every
				// other placement is moved to the negated default x; for example, a default x of
				// -200 puts Normal_R at 200.
				this.windowSprite_.spriteName = kotoba;

				// 左右の位置により変更
				this.transform.localScale = new Vector3( ( ( (int)this.windowType_ % 4 == 0 || (int)this.windowType_ == 0 ) ? -1.0f : 1.0f ),
														 1.0f,
														 1.0f );

				// レベル2右や左によって位置変更
				this.transform.localPosition = new Vector3( ( ( (int)this.windowType_ % 4 == 0 || (int)this.windowType_ == 0 ) ? this.defaultTextWindowPoa_.x : ( this.defaultTextWindowPoa_.x * -1.0f ) ),
																this.defaultTextWindowPoa_.y,
																0.0f );
			}
		}
		else {
			// Empty or null text finishes the page at once: nothing is drawn, the owner's NextExe
			// runs immediately and the window sprite is removed, while setWindowFlag_ keeps its
			// earlier value.
			TraceLogUtility.Log( "MainWindow NonText NextExe()" );

			this.mainText_.text = string.Empty;
			this.cmpMain_.NextExe( );

			// レベル2どっちも書かれてないし書かれてないからウィンドウも書かれない
			this.windowSprite_.spriteName = null;
		}
	}

	// 文字描画初め
	private void StartMainText( ) {
		// Arming textUpdating_ and the millisecond timer lets DrawMainText reveal the first
		// character after one interval. With textDrawMoment_ set, the whole page is instead
		// revealed before this method returns.
		this.textUpdating_  = true;
		this.setAllTextFlag_ = false;

		this.wordDrawStartTime_ = Environment.TickCount;

		// 再起つかってペディング計算しなくちゃならないのでalphaに直しておく
		switch ( this.exeTextType_ ) {
			// ノベル
			case 1:
			case 2:
			case 3:
				// ウィンドウ変更(-1しないと配列とタイプにずれがある)
				this.SetWindow_Novel( this.exeTextType_ - 1 );
				// Novel, title, place and character-state types show no speech sprite; the novel,
				// place and character-state layout methods activate their own backdrop objects
				// instead.
				this.windowSprite_.spriteName = string.Empty;

				// ウィンドウ調整後ノベルみたいに描画するためのアルファ値ある状態に文字綴る
				this.SetNovelAlphaText( );
				// SetNovelAlphaText runs SpecialTextChange for size tags, which moves
				// textFontSizeChanged_. Resetting both counters afterwards lets the visible pass
				// track its own tag nesting from zero.
				this.textFontSizeChanged_  = 0;
				this.textFontColorChanged_ = 0;

				// 最後に表示させる次に行きます　画像変更
				this.nextTextIcon_.SetIconType( false );
				break;

			// タイトル
			case 4:
				// ウィンドウ変更
				this.SetWindow_Title( );
				this.windowSprite_.spriteName = string.Empty;
				break;

			// 地名
			case 5:
				// ウィンドウ変更
				this.SetWindow_Place( );
				this.windowSprite_.spriteName = string.Empty;
				break;

			// キャラステート(確定)
			case 6:
			// キャラステート(予定)
			case 7:
				// ウィンドウ変更
				this.SetWindow_Char( ( this.exeTextType_ == 6 ) ? 0 : 1 );
				this.windowSprite_.spriteName = string.Empty;
				break;

			// メインWindow標準(指示番号と配列が-1)
			default:
				// ウィンドウ変更
				this.SetWindow_Default( );

				// 最後に表示させる次に行きます　画像変更
				this.nextTextIcon_.SetIconType( true );
				break;
		}

		// 一瞬
		if ( this.textDrawMoment_ ) {
			// 実際に表示する
			this.SetMainText( 0 );
		}
	}

	/// <summary>
	/// 行は何文字入るか
	/// </summary>
	private void SearchLineNumWord( ) {
		// Measures the line at the front of allText_ without changing it. Tags are skipped, size
		// tags update the measuring size and the player name is spliced in. Each character's width
		// comes from GetTextSize and is summed, and counting stops before a character whose width
		// plus one font size would reach the text rect's width.
		string tempString = this.allText_;                      // 取られる文字
		float maxLineWidth = this.mainText_.rectTransform.sizeDelta.x;    // テキストの横幅
		int wordNum = 0;    // 文字の配列
		int sumSize = 0;    // 理えの長さ
		int nowFontSize = this.fontSize_Normal_;// 現在のフォントサイズ

		// 綴られる文字から特殊文字のチェック
		while ( true ) {
			while ( this.SpecialText( tempString, 0 ) != string.Empty ) {
				// 特殊文字
				string checkString = this.SpecialText( tempString, 0 );

				switch ( checkString ) {
					// フォントサイズ普通
					case textFontSize_Normal_:
						nowFontSize = this.fontSize_Normal_;
						break;

					// フォントサイズ大きい
					case textFontSize_Big_:
						nowFontSize = this.fontSize_Big_;
						break;

					// フォントサイズ小さい
					case textFontSize_Small_:
						nowFontSize = this.fontSize_Small_;
						break;
				}

				// 特殊文字だけ後ろに送る(特殊文字は長さ数えない)
				tempString = tempString.Remove( 0, checkString.Length );

				// プレイヤーの名前が出たら
				if ( checkString == textPlayerName_ ) {
					tempString = this.playerName_ + tempString;
				}
			}

			// 全ての文字送ってる
			if ( tempString.Length == 0 ) {
				// lastLineWidht_ is updated only when the scan reaches the end of the text, so it
				// holds the width of the page's final line, which is used for the novel next-icon
				// position.
				this.lastLineWidht_ = sumSize;
				break;
			}
			else {
				// 改行が出てきたら行が終わり
				if ( tempString.IndexOf( "\n" ) == 0 ) {
					// A \n ends the line and counts as one of its characters, because SetMainText
					// reveals and counts it like any other.
					wordNum++;
					break;
				}

				// Example: a 300-wide rect with 30-wide characters at size 30 stops after the 9th
				// character, since 270 + 30 reaches 300. The 9th is then taken back, giving
				// lineNumWord_ = 8.
				sumSize += (int)GetTextSize( tempString[ 0 ].ToString( ), nowFontSize ).x;

				// 一文字抜く
				tempString = tempString.Remove( 0, 1 );
				wordNum++;			// 一行の文字数対象のため

				// 行が超えていたら終わる
				if ( maxLineWidth <= ( sumSize + nowFontSize ) ) {
					wordNum--;			// 一行の文字数対象のため
					break;
				}
			}
		}
		// 計算終わったら代入
		this.lineNumWord_ = wordNum;
	}

	// ノベルみたいな感じに
	private void SetNovelAlphaText( ) {
		// Builds alphaZeroText_ from the whole page. Characters are kept, size tags become size
		// markup through SpecialTextChange, colour tags are dropped and the player name is spliced
		// in, so the invisible copy has the same widths as the visible text.
		string alphaZeroText = this.allText_;

		while ( true ) {
			// 特殊文字があるかチェック
			while ( this.SpecialText( alphaZeroText, 0 ) != string.Empty ) {
				// 特殊文字
				string checkString = this.SpecialText( alphaZeroText, 0 );

				// 特殊文字を後ろに送る
				alphaZeroText = alphaZeroText.Remove( 0, checkString.Length );

				// とりあえず文字サイズに影響を与えそうなのだけチェック
				if ( checkString.IndexOf( "[fs:" ) >= 0 ) {
					// アルファ値の文章にも特殊文字を詰め込む
					this.alphaZeroText_ += this.SpecialTextChange( checkString );
				}

				// プレイヤーの名前(これだけは特別)
				if ( checkString == textPlayerName_ ) {
					alphaZeroText = this.playerName_ + alphaZeroText;
				}
			}

			// 全ての文字送ってる
			if ( alphaZeroText.Length == 0 ) {
				break;
			}
			else {
				// 文字のサイズ大きさ取得用
				this.alphaZeroText_ += alphaZeroText[ 0 ];

				// 判定終わった字削除
				alphaZeroText = alphaZeroText.Remove( 0, 1 );
			}
		}

		// フォントサイズ変わってた！！
		if ( this.textFontSizeChanged_ == 1 ) {
			// Since only size tags pass through here, the first one sets textFontSizeChanged_ to
			// 1, and a page that changed size gets its last size tag closed here.
			this.alphaZeroText_ += "</size>";
		}
	}

	// 文字の大きさ取得
	// @ _text     : 取得する文字
	// @ _fontSize : フォントサイズ
	// @ _font     : フォントタイプ
	public static Vector2 GetTextSize( string _text, int _fontSize, Font _font = null ) {
		// Measures with a fresh GUIStyle; when no font is passed, the style keeps its default
		// font. Returns the unwrapped width and height of _text at _fontSize.
		GUIStyle gs = new GUIStyle( );
		if ( _font != null ) {
			gs.font = _font;
		}
		gs.fontSize = _fontSize;
		GUIContent content = new GUIContent( _text );

		return gs.CalcSize( content );
	}

	// 行の一番大きいフォントサイズ取得数分の一行
	// @ _numWord : 配列の数だけ取得
	private int SearchLineMaxFontSize( int _numWord ) {
		// Scans the first _numWord characters of allText_ for size tags. Each tag found at
		// position i is removed so tags take up no character positions. Returns the largest size
		// seen; for example, "a[fs:b]bc[fs:s]d" with _numWord 4 gives 35.
		string tempString = this.allText_;  // 取られる文字
		int maxFontSize = 0;				// 計算するための配列

		for ( int i = 0 ; i < _numWord ; i++ ) {
			// 特殊文字のチェック
			while ( this.SpecialText( tempString, i ) != string.Empty ) {
				// 特殊文字
				string checkString = this.SpecialText( tempString, i );

				switch ( checkString ) {
					// フォントサイズ普通
					case textFontSize_Normal_:
						if ( maxFontSize < this.fontSize_Normal_ ) {
							maxFontSize = this.fontSize_Normal_;
						}
						break;

					// フォントサイズ大きい
					case textFontSize_Big_:
						if ( maxFontSize < this.fontSize_Big_ ) {
							maxFontSize = this.fontSize_Big_;
						}
						break;

					// フォントサイズ小さい
					case textFontSize_Small_:
						if ( maxFontSize < this.fontSize_Small_ ) {
							maxFontSize = this.fontSize_Small_;
						}
						break;
				}

				// 特殊文字だけ後ろに送る(特殊文字は長さ数えない)
				tempString = tempString.Remove( i, checkString.Length );

				// プレイヤーの名前(これだけは特別)
				if ( checkString == textPlayerName_ ) {
					tempString = this.playerName_ + tempString;
				}
			}
		}

		// どうやってもフォントサイズないですよ
		if ( maxFontSize == 0 ) {
			maxFontSize = this.fontSize_Normal_;
		}

		return maxFontSize;
	}

	// 残りの文字全ての一番大きいフォントサイズ取得
	private int SearchLineMaxFontSize( ) {
		// Same scan as the counted overload, but over all the remaining text; SetMainText uses it
		// for line height when oneLineSearch is off.
		string tempString = this.allText_;  // 取られる文字
		int maxFontSize = 0;				// 計算するための配列

		// 綴られる文字から特殊文字のチェック
		while ( true ) {
			while ( this.SpecialText( tempString, 0 ) != string.Empty ) {
				// 特殊文字
				string checkString = this.SpecialText( tempString, 0 );

				switch ( checkString ) {
					// フォントサイズ普通
					case textFontSize_Normal_:
						if ( maxFontSize < this.fontSize_Normal_ ) {
							maxFontSize = this.fontSize_Normal_;
						}
						break;

					// フォントサイズ大きい
					case textFontSize_Big_:
						if ( maxFontSize < this.fontSize_Big_ ) {
							maxFontSize = this.fontSize_Big_;
						}
						break;

					// フォントサイズ小さい
					case textFontSize_Small_:
						if ( maxFontSize < this.fontSize_Small_ ) {
							maxFontSize = this.fontSize_Small_;
						}
						break;
				}

				// 特殊文字だけ後ろに送る(特殊文字は長さ数えない)
				tempString = tempString.Remove( 0, checkString.Length );

				// プレイヤーの名前(これだけは特別)
				if ( checkString == textPlayerName_ ) {
					tempString = this.playerName_ + tempString;
				}
			}

			// 全ての文字送ってる
			if ( tempString.Length == 0 ) {
				break;
			}
			else {
				// 一文字抜く
				tempString = tempString.Remove( 0, 1 );
			}
		}

		// どうやってもフォントサイズないですよ
		if ( maxFontSize == 0 ) {
			maxFontSize = this.fontSize_Normal_;
		}

		return maxFontSize;
	}

	// 特殊文字をチェックする
	private string SpecialText( string _str, int _startPos ) {
		// プレイヤー名
		if ( _startPos == this.CheckPlayerName( _str ) ) {
			// Returns the tag whose first occurrence in _str lies exactly at _startPos, testing
			// the player name, then the three sizes, then the five colours. Returns an empty
			// string when none matches. Callers loop on it to consume runs of adjacent tags.
			return textPlayerName_;
		}
		// フォントサイズ普通
		else if ( _startPos == _str.IndexOf( textFontSize_Normal_ ) ) {
			return textFontSize_Normal_;
		}
		// フォントサイズ大きい
		else if ( _startPos == _str.IndexOf( textFontSize_Big_ ) ) {
			return textFontSize_Big_;
		}
		// フォントサイズ小さい
		else if ( _startPos == _str.IndexOf( textFontSize_Small_ ) ) {
			return textFontSize_Small_;
		}
		// 文字色黒
		else if ( _startPos == _str.IndexOf( textFontColor_Black_ ) ) {
			return textFontColor_Black_;
		}
		// 文字色赤
		else if ( _startPos == _str.IndexOf( textFontColor_Red_ ) ) {
			return textFontColor_Red_;
		}
		// 文字色青
		else if ( _startPos == _str.IndexOf( textFontColor_Blue_ ) ) {
			return textFontColor_Blue_;
		}
		// 文字色白
		else if ( _startPos == _str.IndexOf( textFontColor_White_ ) ) {
			return textFontColor_White_;
		}
		 // 文字色緑
		else if ( _startPos == _str.IndexOf( textFontColor_Green_ ) ) {
			return textFontColor_Green_;
		}

		return string.Empty;
	}

	// プレイヤー名のチェック
	public int CheckPlayerName( string _str ) {
		// Returns the index of the first player-name tag in _str, or -1 when there is none.
		return _str.IndexOf( textPlayerName_ );
	}

	// _strの文字に変化をつける
	private string SpecialTextChange( string _str ) {
		// Each change counter is 0 when that kind of tag is not open, 1 when it was opened as the
		// outer tag and 2 when it was opened inside the other kind. Before a new size opens, the
		// open size is closed, first closing an inner colour when size is the outer tag; that
		// colour is then reopened from temporaryNowColorName_. Colour tags follow the mirrored
		// rules.
		string glaphcolorString = string.Empty;

		// プレイヤーの名前
		if ( _str == textPlayerName_ ) {
			glaphcolorString += this.playerName_;
		}
		else {
			// フォントサイズ変更
			if ( _str == textFontSize_Normal_ || _str == textFontSize_Big_ || _str == textFontSize_Small_ ) {
				// 文字の大きさ一つ大きくなってる場合はそのあとの文字色が変わり終了タグがはいえいる場合もある
				if ( this.textFontSizeChanged_ == 1 ) {
					if ( this.textFontColorChanged_ == 2 ) {
						glaphcolorString += "</color>";
					}
					glaphcolorString += "</size>";
				}
				// 文字の大きさ一つ大きくなってる場合でもう一つ文字大きくしてる
				else if ( this.textFontSizeChanged_ == 2 ) {
					glaphcolorString += "</size>";
				}

				switch ( _str ) {
					// フォントサイズ普通
					case textFontSize_Normal_:
						glaphcolorString += "<size=" + this.fontSize_Normal_ + "px>";
						this.temporaryNowFontSize_ = this.fontSize_Normal_;
						break;

					// フォントサイズ大きい
					case textFontSize_Big_:
						glaphcolorString += "<size=" + this.fontSize_Big_ + "px>";
						this.temporaryNowFontSize_ = this.fontSize_Big_;
						break;

					// フォントサイズ小さい
					case textFontSize_Small_:
						glaphcolorString += "<size=" + this.fontSize_Small_ + "px>";
						this.temporaryNowFontSize_ = this.fontSize_Small_;
						break;
				}

				// 文字の大きさ一つ大きくなってる場合はそのあとの文字色が変わり文字色もいれちゃう
				if ( this.textFontSizeChanged_ == 1 && this.textFontColorChanged_ == 2 ) {
					glaphcolorString += "<color=" + this.temporaryNowColorName_ + ">";
				}
				// 何かしら変更した
				else if ( this.textFontSizeChanged_ == 0 ) {
					// Example: "[fc:red]A[fs:b]B[fs:n]C" yields
					// <color=red>A<size=35px>B</size><size=30px>C with colour at 1 and size at 2,
					// and SetMainText then closes it with </size></color>.
					this.textFontSizeChanged_ = this.textFontColorChanged_ + 1;
				}
			}
			// 文字色変更
			else if ( _str == textFontColor_Black_ || _str == textFontColor_Red_ || _str == textFontColor_Blue_ || _str == textFontColor_White_ || _str == textFontColor_Green_ ) {
				// 文字色一つ大きくなってる場合はそのあとの文字の大きさが変わり終了タグがはいえいる場合もある
				if ( this.textFontColorChanged_ == 1 ) {
					if ( this.textFontSizeChanged_ == 2 ) {
						glaphcolorString += "</size>";
					}
					glaphcolorString += "</color>";
				}
				// 文字の色一つ大きくなってる場合でもう一つ文字大きくしてる
				else if ( this.textFontColorChanged_ == 2 ) {
					glaphcolorString += "</color>";
				}

				switch ( _str ) {
					// 文字色黒
					case textFontColor_Black_:
						glaphcolorString += "<color=black>";
						this.temporaryNowColorName_ = "black";
						break;

					// 文字色赤
					case textFontColor_Red_:
						glaphcolorString += "<color=red>";
						this.temporaryNowColorName_ = "red";
						break;

					// 文字色青
					case textFontColor_Blue_:
						glaphcolorString += "<color=blue>";
						this.temporaryNowColorName_ = "blue";
						break;

					// 文字色白
					case textFontColor_White_:
						glaphcolorString += "<color=white>";
						this.temporaryNowColorName_ = "white";
						break;

					// 文字色緑
					case textFontColor_Green_:
						glaphcolorString += "<color=green>";
						this.temporaryNowColorName_ = "green";
						break;
				}

				// 文字の色が変わり文字色もいれちゃう
				if ( this.textFontColorChanged_ == 1 && this.textFontSizeChanged_ == 2 ) {
					// Reopens the inner size from temporaryNowFontSize_ after a new outer colour
					// has replaced it.
					glaphcolorString += "<size=" + this.temporaryNowFontSize_ + "px>";
				}
				// 何かしら変更した
				else if ( this.textFontColorChanged_ == 0 ) {
					this.textFontColorChanged_ = this.textFontSizeChanged_ + 1;
				}
			}
		}

		return glaphcolorString;
	}

	// 画面くりあ
	public void CleanScreen( bool _novelBack ) {
		// ウィンドウ
		this.windowSprite_.spriteName = string.Empty;

		// テキスト
		this.mainText_.text = string.Empty;

		// ノベル背景
		if ( !_novelBack ) {
			// Clears the sprite and text and hides the next icon and place-name window. The novel
			// background is hidden only when _novelBack is false, and the character-state window's
			// x is made positive when it is below -1.
			this.objNovelBackGround_.SetActive( false );
		}

		// Next画像
		this.nextTextIcon_.SetIconActive( false );
		this.nextTextIcon_.gameObject.SetActive( false );

		// キャラステート画像
		this.objCharStateWindow_.transform.localPosition = new Vector3( this.objCharStateWindow_.transform.localPosition.x * ( ( this.objCharStateWindow_.transform.localPosition.x < -1 ) ? -1 : 1 ),
																		this.objCharStateWindow_.transform.localPosition.y,
																		this.objCharStateWindow_.transform.localPosition.z ); 

		// エリア名
		this.spritePlaceNameWindow_.gameObject.SetActive( false );
	}

	// 標準ウィンドウ
	private void SetWindow_Default( ) {
		// フォントサイズと色
		this.mainText_.color         = Color.black;
		// Restores the text rect captured in mainPath, with black upper-left text that wraps
		// horizontally and may overflow vertically.
		this.mainText_.alignment     = TextAnchor.UpperLeft;
		this.mainText_.verticalOverflow   = VerticalWrapMode.Overflow;
		this.mainText_.horizontalOverflow = HorizontalWrapMode.Wrap;

		// テキスト位置いどう
		this.mainText_.rectTransform.localPosition = this.defaultTextPos_;
		this.mainText_.rectTransform.sizeDelta     = this.defaultTextSize_;
	}

	// ノベルのようなウィンドウ
	// @ _alignmentNumber
	//	  0 : 左上揃え
	//	  1 : 上中央揃え
	//	  2 : 中央揃え
	private void SetWindow_Novel( int _alignmentNumber ) {
		// ノベル背景表示
		this.objNovelBackGround_.SetActive( true );

		// フォントサイズと色
		this.mainText_.color = Color.white;
		// White text over the novel background. _alignmentNumber is exeTextType_ - 1, so type 1
		// aligns upper-left, 2 upper-centre and 3 middle-centre; any other value keeps the
		// previous alignment.
		switch ( _alignmentNumber ) {
			case 0:
				this.mainText_.alignment = TextAnchor.UpperLeft;
				break;

			case 1:
				this.mainText_.alignment = TextAnchor.UpperCenter;
				break;

			case 2:
				this.mainText_.alignment = TextAnchor.MiddleCenter;
				break;
		}
		this.mainText_.verticalOverflow   = VerticalWrapMode.Truncate;
		this.mainText_.horizontalOverflow = HorizontalWrapMode.Wrap;

		// テキスト位置いどう
		this.mainText_.rectTransform.localPosition = new Vector3( -( this.cameraSize_.x / 2 ) + 10.0f,
																  -( this.cameraSize_.y / 2 ) + 10.0f,
																  0.0f );
		// The text fills the camera area less a 10-unit margin on each side (for example, 1260x700
		// for a 1280x720 camera) and truncates vertically.
		this.mainText_.rectTransform.sizeDelta     = new Vector2( this.cameraSize_.x - 20.0f,
																  this.cameraSize_.y - 20.0f );
	}

	// タイトルウィンドウ
	private void SetWindow_Title( ) {
		// フォントサイズと色
		this.mainText_.color               = Color.black;
		// Uses the same full-screen rect as the novel layout, but with black centred text and no
		// background object.
		this.mainText_.alignment           = TextAnchor.MiddleCenter;
		this.mainText_.verticalOverflow   = VerticalWrapMode.Truncate;
		this.mainText_.horizontalOverflow = HorizontalWrapMode.Wrap;

		// テキスト位置いどう
		this.mainText_.rectTransform.localPosition = new Vector3( -( this.cameraSize_.x / 2 ) + 10.0f,
																  -( this.cameraSize_.y / 2 ) + 10.0f,
																  0.0f );
		this.mainText_.rectTransform.sizeDelta     = new Vector2( this.cameraSize_.x - 20.0f,
																  this.cameraSize_.y - 20.0f );
	}

	// 場所名表示ウィンドウ
	private void SetWindow_Place( ) {
		// こっちウィンドウ開く
		this.spritePlaceNameWindow_.gameObject.SetActive( true );

		// フォントサイズと色
		this.mainText_.color               = Color.black;
		// Single-line black text near the top left that never wraps.
		this.mainText_.alignment           = TextAnchor.MiddleLeft;
		this.mainText_.verticalOverflow   = VerticalWrapMode.Overflow;
		this.mainText_.horizontalOverflow = HorizontalWrapMode.Overflow;

		// テキスト位置いどう
		this.mainText_.rectTransform.localPosition = new Vector3( -( this.cameraSize_.x / 2 ) + 80.0f,
																   ( this.cameraSize_.y / 2 ) - 50.0f,
																  0.0f );
		this.mainText_.rectTransform.sizeDelta     = new Vector2( this.cameraSize_.x,
																  0.0f );
		
		UISprite sprite = this.spritePlaceNameWindow_;
		// The place-name sprite is sized to the text width plus 120, with a minimum of 460: text
		// 200 wide gives 460 and text 500 wide gives 620. The width is measured on the raw
		// allText_ at normal size, tags included.
		float textSize = GetTextSize( this.allText_, this.fontSize_Normal_ ).x;

		float adjustmentSize = 120.0f;
		if ( ( textSize + adjustmentSize ) < 460 ) {
			textSize = 460 - adjustmentSize;
		}
		sprite.SetDimensions( (int)( adjustmentSize + textSize ), (int)sprite.localSize.y );
	}

	// キャラステートウィンドウ
	// @ _selectChar : 0が今確定している文字 1がする予定の文字
	private void SetWindow_Char( int _selectChar ) {
		// こっちウィンドウ開く
		this.objCharStateWindow_.SetActive( true );

		// フォントサイズと色
		this.mainText_.color = Color.black;
		this.mainText_.alignment = TextAnchor.MiddleCenter;
		this.mainText_.verticalOverflow = VerticalWrapMode.Truncate;
		this.mainText_.horizontalOverflow = HorizontalWrapMode.Wrap;
		
		// キャラステートテキスト左右でテキスト変わる
		float dstOne = this.objCharStateWindow_.transform.localPosition.x;
		// Confirmed state (0) keeps the character-state window on the negative-x side and planned
		// state (1) on the positive side, by negating its x when it is on the other side.
		if ( ( ( _selectChar == 0 && this.objCharStateWindow_.transform.localPosition.x > 0.0f ) ||
			   ( _selectChar == 1 && this.objCharStateWindow_.transform.localPosition.x < 0.0f ) ) ) {
			dstOne *= -1.0f;
		}
		this.objCharStateWindow_.transform.localPosition = new Vector3( dstOne,
																this.objCharStateWindow_.transform.localPosition.y,
																this.objCharStateWindow_.transform.localPosition.z );

		// テキスト位置いどう
		this.mainText_.rectTransform.localPosition = new Vector3( ( _selectChar == 0 ) ? -( this.cameraSize_.x / 2 ) + ( this.cameraSize_.x / 14.0f ) :
																						 ( this.cameraSize_.x / 2 ) - ( ( this.cameraSize_.x / 4 ) + ( this.cameraSize_.x / 14.0f ) ),
																  -( this.cameraSize_.y / 2 ) + ( this.cameraSize_.y / 6.0f ),
																  0.0f );
		// The text box is a quarter of the camera in each direction. With a 1280x720 camera it
		// sits at x -548.6 for state 0 or 228.6 for state 1, at y -240, sized 320x180.
		this.mainText_.rectTransform.sizeDelta     = new Vector2( this.cameraSize_.x / 4.0f,
																  this.cameraSize_.y / 4.0f );
	}

	// アドベンチャーmainのクラスを取得する
	public void mainPath( CmpAdventureMain _cmpMain ) { this.cmpMain_ = _cmpMain;

		// 初期化
		this.Init( );

		// プレイヤーの名前
		this.playerName_ = this.cmpMain_.playerName;

		// デフォイルトフォントサイズ変更
		this.mainText_.fontSize = this.fontSize_Normal_;

		// デフォイルトの取得
		this.defaultTextPos_        = this.mainText_.rectTransform.localPosition;
		// Together with the text position above, these defaults are read from the scene layout
		// after Init and before SetWindow_Default changes the rect. mainPath must run before any
		// page, because SetMainText calls NextExe on cmpMain_.
		this.defaultTextSize_       = this.mainText_.rectTransform.sizeDelta;
		// defaultTextWindowPoa_ gives the x that _L placements use and that other placements
		// negate in Debag_NextPage.
		this.defaultTextWindowPoa_  = this.transform.localPosition;
		this.defaultNextTextIcoPos_ = this.nextTextIcon_.transform.localPosition;

		// エリア名
		this.spritePlaceNameWindow_.transform.localPosition = new Vector3( -( this.cameraSize_.x / 2 ),
																		   this.spritePlaceNameWindow_.transform.localPosition.y,
																		   0.0f );

		// 標準ウィンドウ
		this.SetWindow_Default( );
	}

	// 画面をタップした際呼ばれる
	public void TapScreen( ) {
		// スキップできる
		if ( this.setWindowFlag_ && !this.setAllTextFlag_ && ( this.skipPossibleCount_ >= 2 ) ) {
			// A skip is accepted only after the window animation has finished, while text is still
			// being revealed, and after at least two reveal steps. It reveals the rest in one
			// SetMainText(0) call, which also calls NextExe.
			TraceLogUtility.Log( "MainWindow story skip" );

			// テキストをすべて描画
			this.SetMainText( 0 );
			// SetMainText already sets this flag when the text runs out; setting it again here
			// keeps Update from drawing further.
			this.setAllTextFlag_ = true;
		}
	}

	// #############################################################
	#region Property

	// テキストを描画し終わったか
	public bool SetAllTextFlag {
		// The public setter lets the owner stop or restart the per-character reveal in Update.
		get { return this.setAllTextFlag_; }
		set { this.setAllTextFlag_ = value; }
	}

	// 描画する文字取得
	public string DrawText {
		// Returns the markup last built by SetMainText, including the closing tags it appended but
		// not the invisible novel tail.
		get { return this.drawText_;     }
		set { this.drawText_ = value; }
	}

	// プレイヤーの名前の長さ取得
	// return 名前の長さ
	public int textPlayerNameLength( ) {
		// Length of the tag text itself, 13 characters, not of the player's name.
		return textPlayerName_.Length;
	}
	#endregion
	// #############################################################
}
