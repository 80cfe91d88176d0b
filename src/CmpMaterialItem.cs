/*
 * A list cell for one material or fitment. SetData fills the name, count and icon and keeps the
 * data. NGUI touch events go to a CmpMaterialDelegate that Start looks up. OnTouchDown clears the
 * drag flag and OnTouchDragOver sets it. While the flag is set, Update calls OnTouchDrag every
 * frame, and OnTouchUp passes the flag on before clearing it, so the delegate can tell a tap from
 * a drag. If the UIDragScrollView has no scroll view yet, each SetData hooks it to the nearest
 * parent UIScrollView.
 */
using UnityEngine;


/// <summary>
/// 強化で使用する素材アイテム.
/// </summary>
public class CmpMaterialItem : MonoBehaviour
{

	#region serialize.
	/// <summary>名.</summary>
	public UILabel name_;
	/// <summary>値.</summary>
	public UILabel value_;
	/// <summary>アイコン.</summary>
	public UISprite icon_;
	/// <summary>ロック枠.</summary>
	public GameObject frameLock_;
	/// <summary>アイテムリストの移動処理用コンポーネント.</summary>
	public UIDragScrollView dragScrollView_;
	#endregion
	
#region auro_params
	
	/// <summary>素材カードデータ</summary>
	AllInOneMaterialData materialData_ = null;
	/// <summary>装備品カードデータ</summary>
	AllInOneFitmentData fitmentData_ = null;
	/// <summary>処理のデリゲートサブスクライブ管理.</summary>
	CmpMaterialDelegate delegate_ = null;

	/// <summary>ドラッグフラグ.</summary>
	bool dragFlag_ = false;
	
#endregion auro_params

#region initialize

	/// <summary>
	/// 初期化処理(一時変数等定義)
	/// 各処理開始前に呼ばれます.
	/// </summary>
	void Start (){
		// The delegate is looked up once, here, and the touch handlers use it directly. A delegate
		// must be on a parent or on RootObject/Script when Start runs.
		delegate_ = GetDelegateObject();
	}
	
#endregion initialize
	
	/// <summary>
	/// 終了.
	/// </summary>
	public void OnDestroy ()
	{
		// Drops the atlas reference, so the sprite no longer points at an atlas passed in through
		// SetData.
		icon_.atlas = null;
	}

#region public methods.

	/// <summary>
	/// 毎フレーム呼ばれる更新処理
	/// ドラッグ時の挙動等.
	/// </summary>
	void Update()
	{
		// ドラッグ状態.
		if(dragFlag_)
		{
			// Dragging is driven from Update rather than from the NGUI drag event, so the delegate
			// gets a fresh touch position every frame while dragFlag_ stays true.
			OnTouchDrag();
		}
	}
	
	/// <summary>
	/// 未取得のデータを設定.
	/// </summary>
	public void SetData_Question()
	{
		// Placeholder for an entry not yet obtained: a fixed masked name, a count of zero and no
		// sprite. materialData_ and fitmentData_ keep their previous values.
		name_.text = "■■■■";
		value_.text = "0";
		icon_.spriteName = string.Empty;
		if(dragScrollView_.scrollView == null){SetDragScrollView(GetComponentInParent<UIScrollView>());}
	}

	/// <summary>
	/// 素材のデータを設定.
	/// </summary>
	/// <param name="_data">素材カードデータ</param>
	/// <param name="_atlas">アトラス</param>
	public void SetData(AllInOneMaterialData _data, UIAtlas _atlas=null)
	{ SetData(_data, _data.volume_, _atlas); }
	
	/// <summary>
	/// 素材のデータを設定.
	/// </summary>
	/// <param name="_data">素材カードデータ</param>
	/// <param name="_num">素材の数（デフォルトは全所持数）</param>
	/// <param name="_atlas">アトラス</param>
	public void SetData(AllInOneMaterialData _data, int _num, UIAtlas _atlas=null)
	{
		
		// The count shown is _num, which the shorter overload fills from volume_. The icon uses
		// the master's iconName_, looked up in _atlas if one is given and otherwise in the atlas
		// already on the sprite.
		name_.text = _data.master_.name_;
		value_.text = _num.ToString();
		if(_atlas != null) { icon_.atlas = _atlas; }
		icon_.spriteName = _data.master_.iconName_;	
		materialData_ = _data;
		// The lock frame's visibility follows the material's lock_ flag. IsLock reads this frame
		// back, so it reports the lock state from the last material SetData.
		if(frameLock_ != null)frameLock_.SetActive(materialData.lock_);
		if(dragScrollView_.scrollView == null){SetDragScrollView(GetComponentInParent<UIScrollView>());}
	}

	/// <summary>
	/// 装備品のデータを設定.
	/// </summary>
	/// <param name="_data">装備品カードデータ</param>
	/// <param name="_atlas">アトラス</param>
	public void SetData(AllInOneFitmentData _data, UIAtlas _atlas=null)
	{ SetData(_data, _data.volume_, _atlas); }
	
	/// <summary>
	/// 装備品のデータを設定.
	/// </summary>
	/// <param name="_data">装備品カードデータ</param>
	/// <param name="_num">素材の数（デフォルトは全所持数）</param>
	/// <param name="_atlas">アトラス</param>
	public void SetData(AllInOneFitmentData _data, int _num, UIAtlas _atlas=null)
	{
		// Works like the material overload but reads imgName_ for the icon, stores fitmentData_
		// and leaves frameLock_ untouched.
		name_.text = _data.master_.name_;
		value_.text = _num.ToString();

		if(_atlas != null) { icon_.atlas = _atlas; }
		icon_.spriteName = _data.master_.imgName_;		
		fitmentData_ = _data;
		if(dragScrollView_.scrollView == null){SetDragScrollView(GetComponentInParent<UIScrollView>());}
	}
	
	/// <summary>
	/// ドラッグビューコンポーネントに渡すスクロールビュー取得用コンポーネントを設定する.
	/// </summary>
	/// <param name="_scrollView">スクロールするスクロールビューコンポーネント</param>
	public void SetDragScrollView(UIScrollView _scrollView)
	{
		dragScrollView_.scrollView = _scrollView;
	}

#region delegate processing.
	
	/// <summary>
	/// NGUIイベント処理デリゲート
	/// (指が触れた時の処理)
	/// </summary>
	public void OnTouchDown()
	{
		// Reset so a drag from an earlier touch does not carry into this one.
		dragFlag_ = false;
		delegate_.OnTouchDown(this.gameObject,GetTouchWorldPosition());
	}
	
	/// <summary>
	/// NGUIイベント処理デリゲート
	/// (指をドラッグ中の処理
	/// OnTouchDragではなく、制御しやすいUpdate内にて挙動制御をするようにしている)
	/// </summary>
	public void OnTouchDrag()
	{
		delegate_.OnTouchDrag(this.gameObject,GetTouchWorldPosition());
	}
	
	/// <summary>
	/// NGUIイベント処理デリゲート
	/// (指を離した時の処理)
	/// </summary>
	public void OnTouchUp()
	{
		// The flag is passed before it is cleared, so the delegate can tell whether the release
		// ends a drag or a tap.
		delegate_.OnTouchUp(this.gameObject,GetTouchWorldPosition(),dragFlag_);
		dragFlag_ = false;
	}
	
	/// <summary>
	/// NGUIイベント処理デリゲート
	/// (指のドラッグを検知し、ドラッグフラグをtrueに)
	/// </summary>
	public void OnTouchDragOver()
	{
		dragFlag_ = true;
	}
	
	/// <summary>
	/// タッチ位置のワールド座標を取得.
	/// </summary>
	private Vector3 GetTouchWorldPosition()
	{
		// Projects the current pointer position into world space, one unit in front of the main
		// camera.
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1f));
	}
	
	/// <summary>
	/// NGUIイベントハンドル処理デリゲートクラス取得.
	/// </summary>
	/// <returns>NGUIのイベントハンドル用ラッパー.</returns>
	private CmpMaterialDelegate GetDelegateObject()
	{
		CmpMaterialDelegate _ret = null;
		
		// Searches this object's parents first, then the Script child of RootObject, and returns
		// null if both searches fail.
		_ret = this.GetComponentInParent<CmpMaterialDelegate>();
		if(_ret != null) { return _ret; }
		
		GameObject _obj = GameObject.Find ("RootObject/Script");
		if(_obj != null)
		{
			_ret = _obj.GetComponent<CmpMaterialDelegate>();
		}
		if(_ret != null) { return _ret; }
		
		return _ret;
	}

#endregion delegate processing.

#endregion public methods.
	
#region user_code
	/// <summary>素材データ</summary>
	public AllInOneMaterialData materialData { get { return materialData_; } }
	/// <summary>装備品データ</summary>
	public AllInOneFitmentData fitmentData { get { return fitmentData_; } }
	
	/// <summary>
	/// ロック状態かどうか算出.
	/// </summary>
	/// <returns>ロック状態の場合は trueを返します.</returns>
	public bool IsLock()
	{
		// Without a lock frame, the item is never reported as locked.
		if(frameLock_ == null)return false;
		return frameLock_.activeSelf;
	}
#endregion user_code
}
