/*
 * Shows a scrolling signboard with a two-frame animated text image and a number followed by a
 * label child using the second sprite, all built as child objects under numParent_. Load fetches
 * the text frames, loads and later closes its own asset bundle when none is passed, and creates
 * the label child. Play and Stop go through SetVisible, which also snaps the board back to its
 * default position. While active, Update flips the text frame and scrolls the board left, wrapping
 * it at the markers. SetCountNum lays out the digits for a value and plays a countdown sound when
 * the value changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CmpWarSignboardFever : MonoBehaviour
{	
	public Transform 			textAnchor_;
	public SpriteRenderer		textImageRenderer_;

	public GameObject 			numParent_;


	public Transform 			moveDefaultPosition_;	
	public Transform 			moveLeftPosition_;	
	public Transform 			moveRightPosition_;	

	/// <summary>
	/// Horizontal spacing between digit children, in local units.
	/// </summary>
	public static readonly float DEFAULT_NUM_POSTION 	= 0.8f;

	/// <summary>
	/// Digit children keyed by position 0, 1 and so on; they are reused across calls and only
	/// deactivated, never destroyed here.
	/// </summary>
	private Dictionary<int, GameObject> currentChild_ 	= null;
	private GameObject text_second_ 					= null;
	private Sprite[] textAnimationSpriteList_;
	private float  textAnimCounter_ = 0;
	private int timeCount_;
	private int animMax_;
	private int animCount_;
	/// <summary>
	/// Set only by SetVisible; Update does nothing while it is false.
	/// </summary>
	private bool isActive_ = false;
	/// <summary>
	/// Last value shown; it starts at 0, so a first call with 0 plays no sound.
	/// </summary>
	private int prevSecond_;

	/// <summary>
	/// Scroll speed in local units per second.
	/// </summary>
	private readonly float MOVE_ACTION_SPEED	= 2.0f;

	/**
	 * Startメソッド
	 */
	void Start()
	{
		SetVisible( false );
	}

	/**
	 * Updateメソッド
	 */
	void Update()
	{
		if (!isActive_) {
			return;
		}

		textAnimCounter_ += Time.deltaTime * 5.0f;
		// Alternates frames 0 and 1, each for 0.2 s, since the counter grows 5 per second and is
		// read modulo 2.
		int animNumber = Mathf.FloorToInt( textAnimCounter_ % 2.0f );
		if (textImageRenderer_){
			textImageRenderer_.sprite = textAnimationSpriteList_[animNumber];
		}

		MoveAction ();
	}

	/**
	* @brief		Warboxの表示開始
	*/
	public void Play()
	{
		SetVisible( true );
	}

	public void Stop()
	{
		SetVisible( false );
	}

	/**
	* @brief		Warboxのリソース読み込み
	* @param[in]	_spriteAsset	対応したSpriteAsset(nullの場合は自身で用意する)
	*/
	public IEnumerator Load(SpriteAsset _spriteAsset = null)
	{
		bool loadAsset = false;
		// Without a supplied asset, loads one itself and waits frame by frame for the callback to
		// set res.
		if (_spriteAsset == null) {
			bool res = false;
			SpriteAsset.Load( SpriteAsset.BUNDLE.hunt_notice_effect,
			                 (SpriteAsset _data) => {
				_spriteAsset = _data;
				res = true;
				return;
			} );

			while( !res ) {
				yield return 0;	// 読み込み待ち
			}
			
			loadAsset = true;
		}


		//======================================================
		// スプライトの読み込み
		//=====================================================
		yield return 0;
		Sprite[] textSpriteArray = Singleton < ResourceLoader >.instance.GetSpriteArray(RCATEGORY.War, CmpNoticeEffectBase.WarTextSpriteName);
		int[] mojiIndexList = new int[] { 6, 7 };
		textAnimationSpriteList_ = new Sprite[mojiIndexList.Length];
		Sprite textSprite = null;
		if (textSpriteArray != null && textSpriteArray != null) {
			for (int i = 0; i < mojiIndexList.Length; ++i) {
				textAnimationSpriteList_ [i] = textSpriteArray [mojiIndexList [i]];
			}
			textSprite = textAnimationSpriteList_ [0];
		}
		if (textImageRenderer_) {
			textImageRenderer_.sprite = textSprite;
		}

		// The label child is created once here; SetCountNum only moves it and resets its sprite.
		text_second_ = UpdateChild (MakeChild(), Vector3.zero, "second");
		
		SetVisible( false );

		//======================================================
		// アセットの解放
		//=====================================================
		if (loadAsset) {
			_spriteAsset.CloseBundle();
		}
	}

	/**
	* @brief		Warbox表示/非表示
	* @param[in]	_visible		true:表示,false:非表示
	*/
	private void SetVisible( bool _visible )
	{
		if( textAnchor_ != null ){
			textAnchor_.gameObject.SetActive( _visible );
		}


		if( moveDefaultPosition_ != null ){
			// Every show or hide resets the board to its default position, so each Play starts
			// scrolling from there.
			transform.localPosition = moveDefaultPosition_.localPosition;
		}

		if (currentChild_ != null) {
			foreach( KeyValuePair<int, GameObject> a in currentChild_) {
				a.Value.SetActive( _visible );
			}
		}


		if (text_second_ != null) {
			text_second_.SetActive( _visible );
		}

		isActive_ = _visible;

	}


	/**
	 * 移動幅の処理
	 */
	private void MoveAction()
	{
		if( moveDefaultPosition_ != null) {

			Vector3 nowPos = transform.localPosition;
			// Moves left 2 units per second; once x drops below the left marker it jumps to the
			// right marker, giving an endless loop.
			nowPos.x -= Time.deltaTime * MOVE_ACTION_SPEED;
			if( nowPos.x < moveLeftPosition_.localPosition.x ) {
				nowPos.x = moveRightPosition_.localPosition.x;
			}
			
			transform.localPosition = nowPos;
		}

	}

	/**
	 * @brief		数値を出力する
	 * @param[in]	_countNum	現在設定されている数値
	 */
	public void SetCountNum( int _countNum ) {

		if (currentChild_ == null) {
			currentChild_ = new Dictionary<int, GameObject>();
		}

			// Hides existing digits first so a shorter number leaves no stale digits showing.
			for(int i = 0; i < currentChild_.Count; i++) {
				if (currentChild_ [i] != null) {
					currentChild_[i].SetActive( false );
				}
			}
	
		int index 	= 0;

		float prevPosX = 0;
		string currentStr = string.Empty + _countNum;
		Vector3 pos = Vector3.zero;
		for (int i = 0; i < currentStr.Length; i++) {
			string num = currentStr.Substring(i, 1);
			// A single digit sits at 0.8 and longer numbers start at 0. Both "5" and "12" (digits
			// at 0 and 0.8) end with the label at 1.6.
			pos.x = DEFAULT_NUM_POSTION * (currentStr.Length == 1 ? (i + 1) : i);
			prevPosX = pos.x;

			GameObject child;
			// Reuses the child at this position if there is one, otherwise creates and records a
			// new one.
			if (currentChild_.ContainsKey (index)) {
				child = currentChild_[index++];
			} else {
				child = MakeChild ();
				currentChild_ [index++] = child;
			}

			UpdateChild (child, pos, num);
		}

		pos.x = prevPosX + DEFAULT_NUM_POSTION;
		UpdateChild (text_second_, pos, "second");


		// The countdown sound plays only when the value differs from the previous call.
		if (prevSecond_ != _countNum) {
			Singleton<WarSound>.instance.Play( SoundResource.SE_WAR_TYPE.FEVER_COUNT_DOWN );
		}

		prevSecond_ = _countNum;
	}	

	private GameObject MakeChild()
	{
		GameObject child = new GameObject ();
		child.AddComponent<SpriteRenderer> ();
		child.transform.parent = numParent_.transform;
		return child;
	}


	/// <summary>
	/// Activates the child, places it, and swaps in the sprite keyed by _imgLabel from the
	/// moji2_blue set through LayerManager. A digit character or second serves as the key.
	/// </summary>
	private GameObject UpdateChild (GameObject _child, Vector3 _pos, string _imgLabel)
	{
		_child.SetActive (true);
		_child.transform.localPosition = _pos;
		Singleton<LayerManager>.instance.ChangeSprite( _child, WarResourceLoader.GetInstance().spr_damage_number_["moji2_blue"][_imgLabel], RCATEGORY.War, LayerAnchor.WarNumComboBonus );

		return _child;
	}
}
