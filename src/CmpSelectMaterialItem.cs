/*
 * Shows one material cell in a sell or scrap list, with name, icon, chosen-count label, lock frame
 * and a background that reflects selection. SetData starts the usual Init, CreateItem and View
 * cycle, and Update redraws the background and lock frame every frame. A short tap on an unlocked
 * cell either clears the selection or opens the count window for the current Mode. Holding for
 * LONG_TAP_INTERVAL seconds toggles the lock through a server request, which sets
 * scene_.isConnect_ while it runs. Selection changes and lock changes are reported through
 * changeSelectDelegate_ and changeLockDelegate_.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CmpSelectMaterialItem クラス
/// </summary>
public class CmpSelectMaterialItem : MonoBehaviour
{
	public static readonly string PrefabPath = "Prefabs/Smithy/SelectMaterialItem";

	/// <summary>
	/// Seconds of real time a press must last before it counts as a long tap. It is measured
	/// against Time.realtimeSinceStartup.
	/// </summary>
	public static readonly float LONG_TAP_INTERVAL = 1.5f;

	private enum State
	{
		Idle = 0,
		Init,
		Setting,
		View,
		Gone,
	}
	
	private State state_;
	
	public enum Mode
	{
		Sell = 0,		// 売却
		Scrap = 1,		// スクラップ
	};
	/// <summary>
	/// This defaults to Sell (0) until SetMode is called, and it decides which count window a tap
	/// opens.
	/// </summary>
	private Mode mode_;
	
	// 操作セット
	public UILabel labelName_;
	public UILabel labelNum_;
	public UISprite spriteIcon_;
	public GameObject frameLock_;
	public UISprite spriteBG_;
	
	// 情報
	public AllInOneMaterialData materialData_;
	public bool isSelect_;
	public int selectNum_;

	public delegate void OnChangeSelectStateDelegate();
	public OnChangeSelectStateDelegate changeSelectDelegate_;

	public delegate void OnChangeLockStateDelegate(int _id, bool _lock);
	public OnChangeLockStateDelegate changeLockDelegate_;

	private CmpSmithyScene scene_;

	public CmpUISelectSellMaterialNumWindow sellMaterialNumWindow_;
	public CmpUISelectScrapMaterialNumWindow scrapMaterialNumWindow_;
	private bool isTap;
	private float longTapTime;

	/// <summary>
	/// 開放
	/// </summary>
	void OnDestory()
	{
		labelName_ = null;
		labelNum_ = null;
		spriteIcon_ = null;
		frameLock_ = null;
		materialData_ = null;
		changeSelectDelegate_ = null;
		changeLockDelegate_ = null;
		scene_ = null;
		sellMaterialNumWindow_ = null;
		scrapMaterialNumWindow_ = null;
		spriteBG_ = null;
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Awake()
	{
		// 初期化
		Init();
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// Unity イベント関数
	/// </summary>
	void Update()
	{
		switch(state_)
		{
		case State.Init:
			StartCoroutine(CreateItem());
			
			state_ = State.Setting;
			
			break;
		
		// 解放
		case State.Gone:
			// 非表示
			gameObject.SetActive(false);
			
			// ステート
			state_ = State.Idle;
			
			break;
		}
		
		// 長タッチ
		if(isTap && (longTapTime < Time.realtimeSinceStartup))
		{
			// ロック状態に変更
			isTap = false;
			// When a press has lasted past the deadline, isTap is cleared first so the lock
			// toggles only once, and the following release does nothing. For example, a press at
			// t=10.0 sets the deadline to 11.5, and the first Update after 11.5 flips the lock.
			ConnectionChangeLockState(!materialData_.lock_);
		}
		
		if(isSelect_)
		{
			// The background is chosen again every frame from isSelect_, so SetSelect needs no
			// redraw of its own.
			spriteBG_.spriteName = "av_frame_001";
		}
		else
		{
			spriteBG_.spriteName = "upb_window_black2";
		}
		
		if(materialData_ != null)
		{
			// The lock frame follows lock_ directly, so it changes as soon as a successful request
			// updates lock_.
			frameLock_.SetActive(materialData_.lock_);
		}
		else
		{
			frameLock_.SetActive(false);
		}
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private void Init()
	{
		state_ = State.Idle;
		isSelect_ = false;
	}

	/// <summary>
	/// アイテム構成
	/// </summary>
	private IEnumerator CreateItem()
	{
		spriteIcon_.atlas = scene_.materialAtlas_;

		if(materialData_ != null)
		{
			labelName_.text = materialData_.master_.name_;
			spriteIcon_.spriteName = materialData_.master_.iconName_;
			// This fills the count label with the selectNum_ that SetData stored.
			SetSelectNum(selectNum_);
		}
	
		yield return 0;
	
		// 新規チェック
		if(materialData_ != null)
		{
			state_ = State.View;
		}
		else
		{
			// 解放
			SetGone();
		}
	}
	
	/// <summary>
	/// 選択個数セット
	/// <summary>
	public void SetSelectNum(int _selectNum)
	{
		selectNum_ = _selectNum;
		// This needs materialData_ to be set. For example, 2 chosen out of a volume of 5 shows
		// "×2/5".
		labelNum_.text = string.Format(SmithyData.Statics.NECESSARY_MATERIAL_VALUE, selectNum_, materialData_.volume_);
	}

	/// <summary>
	/// 解放
	/// </summary>
	public void SetGone()
	{
		state_ = State.Gone;
	}
	
	/// <summary>
	/// モードセット
	/// </summary>
	public void SetMode(Mode _mode)
	{
		mode_ = _mode;
	}

	/// <summary>
	/// データのセット
	/// </summary>
	public void SetData(AllInOneMaterialData _materialData, CmpSmithyScene _scene)
	{
		// This overload starts with a chosen count of 0.
		SetData(_materialData, _scene, 0);
	}

	/// <summary>
	/// データのセット
	/// </summary>
	public void SetData(AllInOneMaterialData _materialData, CmpSmithyScene _scene, int _selectNum)
	{
		// データのセット
		materialData_ = _materialData;
		scene_ = _scene;
		selectNum_ = _selectNum;
				
		// 表示設定
		gameObject.SetActive(true);
		state_ = State.Init;
	}
	
	public void OnItemClick()
	{
		
	}
	
	public void SetSelect(bool _isSelect, bool _runDelegate)
	{
		isSelect_ = _isSelect;
		
		if(_runDelegate && changeSelectDelegate_ != null)
		{
			changeSelectDelegate_();
		}
	}

	/// <summary>
	/// This is a press message from the UI. A press records the long-tap deadline, and a release
	/// while isTap is still set completes the tap. If the release comes after the deadline, the
	/// lock is toggled; otherwise an unlocked cell is either deselected or gets its count window. A
	/// drag or an Update-driven long tap clears isTap, so the release then does nothing.
	/// </summary>
	private void OnPress(bool _pressed)
	{
		// 存在しないアイテムタップは無視
		if(materialData_ == null)
		{
			isTap = false;
			return;
		}

		// 接続中はタップを無視
		if(scene_ != null && scene_.isConnect_)
		{	
			// Taps are ignored while any request of the scene is running. This also keeps a new
			// lock request from starting.
			isTap = false;
			return;
		}

		// 押した状態で戻ってきたらタップ完了
 		if(isTap)
 		{
 			// 長タッチ時間を過ぎていたらロック状態切り替え
 			if(!_pressed && longTapTime < Time.realtimeSinceStartup)
 			{
				// S67 鍛冶仕様書バグ対策
				ConnectionChangeLockState(!materialData_.lock_);
 			}
 			// ロック中は選択・ウインド表示無視
 			else if(!materialData_.lock_)
 			{
 				// 選択解除
 				if (isSelect_)
	 			{
		 			// Deselecting notifies changeSelectDelegate_ and leaves selectNum_ as it is.
		 			SetSelect(false, true);
	 			}
				// 売却
	 			else if(mode_ == Mode.Sell && sellMaterialNumWindow_ != null)
	 			{
	 				// The window reports the chosen count back through OnSelectNumDelegate. The
	 				// delegate is assigned again before each open so that this cell receives the
	 				// result.
	 				sellMaterialNumWindow_.selectNumDelegate_ = new CmpUISelectSellMaterialNumWindow.OnSelectNumDelegate(OnSelectNumDelegate);
	 				sellMaterialNumWindow_.OpenWindow(materialData_, selectNum_);
	 			}
	 			// スクラップ回収
	 			else if(mode_ == Mode.Scrap && scrapMaterialNumWindow_ != null)
	 			{
	 				scrapMaterialNumWindow_.selectNumDelegate_ = new CmpUISelectScrapMaterialNumWindow.OnSelectNumDelegate(OnSelectNumDelegate);
	 				scrapMaterialNumWindow_.OpenWindow(materialData_, selectNum_);
	 			}
	 		}
 		}

		// 新規タッチ
		isTap = _pressed;
		
		if(isTap)
		{
 			// Each new press starts a fresh deadline. A release sets isTap to false and skips this
 			// step.
 			longTapTime = Time.realtimeSinceStartup + LONG_TAP_INTERVAL;
		}
	}

	private void OnDrag(Vector2 delta)
	{
		// Any drag cancels the pending tap, so scrolling the list neither selects nor locks.
		isTap = false;
	}

	private void OnSelectNumDelegate(AllInOneMaterialData _materialData, int _selectNum)
	{
		// A count of 0 updates the label but leaves the cell unselected. Any positive count
		// selects it and notifies the listener.
		SetSelectNum(_selectNum);

		// 選択していない場合は選択状態に変更する
		if(_selectNum > 0)
		{
			SetSelect(true, true);
		}
	}
	
	/// <summary>
	/// 接続 : 素材のロック状態切り替え
	/// </summary>
	private void ConnectionChangeLockState(bool _changeLockState)
	{
		// Returning early while scene_.isConnect_ is set prevents overlapping lock requests. This
		// includes retries from the error dialog.
		if (scene_.isConnect_)
		{
			return;
		}

		StartCoroutine(_ConnectionChangeLockState(_changeLockState));
	}

	/// <summary>
	/// 接続 : 素材のロック状態切り替え
	/// </summary>
	private IEnumerator _ConnectionChangeLockState(bool _changeLockState)
	{
		TraceLogUtility.Log("ConnectionChangeLockState : start");
		
		// Loading表示
		scene_.ShowLoadingDialog();
				
		// Only the callback sets this flag, which keeps the coroutine alive until a response
		// arrives.
		bool res = false;
		
		// 通信中ステート
		scene_.isConnect_ = true;
			
		// 接続
		Singleton<API.Connector>.instance.UpdateMaterial(
			delegate(API.Response _res)
			{
				// Loadingを戻す
				scene_.DismissLoadingDialgog(null);
				
				if (_res.isSuccess())
				{
					TraceLogUtility.Log("ConnectionChangeLockState : success");
					res = true;
					scene_.isConnect_ = false;
					// lock_ changes only after the server reports success, so a failed request
					// leaves the displayed lock state as it was.
					materialData_.lock_ = _changeLockState;
					
					// ロックに変更した場合は、選択、選択数をもどす
					if(_changeLockState)
					{
						// Locking clears the selection and notifies changeSelectDelegate_ before
						// the count is set to 0.
						SetSelect(false, true);
						SetSelectNum(0);
					}
					
					// ロック状態通知
					if(changeLockDelegate_ != null)
					{
						changeLockDelegate_(materialData_.master_.id_, _changeLockState);
					}
				}
				else
				{
					TraceLogUtility.Log("ConnectionChangeLockState : error");
					res = true;
					scene_.isConnect_ = false;
					// Choosing the positive button retries with the same target state through
					// ConnectionChangeLockState. isConnect_ was cleared just above, so the retry
					// is allowed.
					Singleton<API.Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"),delegate(Dialog.DialogButtonType _type){
						if (_type == Dialog.DialogButtonType.Positive)
						{
							ConnectionChangeLockState(_changeLockState);
						}
					}, false);
				}
			}, materialData_.master_.id_, _changeLockState
		);
		
		// 結果待ち
		while(!res)
		{
			// The coroutine polls once per frame until the callback sets res on either success or
			// error.
			yield return 0;
		}
	}
}
