/*
 * Shows the confirmation window for combining two units and runs the combine request when the
 * player confirms. Start parks the window off-screen and binds two MixUnitObject slots to the
 * FrameUnit1 and FrameUnit2 icons. SetData then copies in the caller's slots, the selected units
 * and the gold cost, and OpenWindow moves the window on-screen. On confirm, _GoMixUnit runs the
 * dictionary request and the combine request side by side and stores their results in the "Gatsha"
 * intent. It then loads the received unit's icon, deducts gold and loads GatshaResultScene.
 * isOverlap_ blocks repeated button presses until OpenSetup runs again or a combine returns no
 * present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using API;
using Dialog;

/// <summary>
/// ユニット合成の確認ウインドウ
/// </summary>
public class CmpUIUnitMixConfirmWindow : CmpUIWindow
{
	/// プレハブパス
	public static readonly string PrefabPath = "Prefabs/UnitMix/UnitMixConfirmWindow";
	/// 見えない座標
	private static readonly Vector3 InvisibleAnchor = new Vector3(0f, 1000f, 0f);
	/// 見える座標
	private static readonly Vector3 VisibleAnchor = Vector3.zero;

	/// <summary>
	/// Set by every button handler that starts an action, so later clicks are ignored; cleared in
	/// OpenSetup and when the combine yields no present.
	/// </summary>
	private bool          isOverlap_;
	/// <summary>
	/// Holds two slots built in Start; SetData loops over this length, so Start must have run
	/// before SetData.
	/// </summary>
	private MixUnitObject[]   mixUnit_;
	/// <summary>
	/// Entries 0 and 1 supply the two partyIds sent with the combine request, so at least two
	/// entries are required.
	/// </summary>
	private AllInOneUnitData[] selectUnitData_;
	/// <summary>
	/// Compared with the user's gold before combining, subtracted after success, and passed to the
	/// gold shortage window.
	/// </summary>
	private int               totalGold_;

	public delegate void LoadEnd();
	/// <summary>
	/// Receives the combine present, or null when the server reported a gold shortage.
	/// </summary>
	public delegate void LoadMixItem(API.PresentData _present);

	protected override void OnDestroy() 
	{
		base.OnDestroy();
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// 開く時のセットアップ
	/// </summary>
	protected override void OpenSetup()
	{
		base.OpenSetup();

		// オーバーラップチェックを解除
		isOverlap_ = false;
	}

	// Use this for initialization
	private void Start() 
	{
		//「見えない場所へ移動」これをしないと見えるまでに１フレームかかる
		transform.localPosition = InvisibleAnchor;
		//とりあえずウインドウと合成対象の子のみ取ってくればどんなデザインでも行けるだろう
		{
			mixUnit_    = new MixUnitObject[2];
			for( var i = 0; i < mixUnit_.Length; i++ )
			{
				// Child paths come from i+1, giving FrameUnit1/UnitIcon and FrameUnit2/UnitIcon.
				mixUnit_[i]    = new MixUnitObject(windowUISprite_.transform.Find("FrameUnit" + (i+1) + "/UnitIcon").gameObject);
			}
		}

		if (tweenControl_) {
			tweenControl_.Skip(false);
		}
	}

	// Update is called once per frame
	private void Update() 
	{
	}

	private IEnumerator _GoMixUnit(LoadEnd _load) {
		// The loading dialog shown here is dismissed on both the no-present exit and the
		// completion exit.
		var cmpBase = GameObject.Find("RootObject/Script").GetComponent<CmpBaseScene>();
		cmpBase.ShowLoadingDialog();

		yield return 0;

		bool res = false;

		IntentManager manager = Singleton<IntentManager>.instance;
		IntentManager.Intent intent = manager.getIntent("Gatsha");
		// The intent is created when missing and then fetched back from the manager, so later
		// writes go to the instance the manager holds.
		if (intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("Gatsha", intent);
			intent = manager.getIntent("Gatsha");
		}
		
		// intentにガチャステータスを入れる
		intent.putBool("GatshaType", false);
		// intentに合成のステータスを入れる
		intent.putObject("MixUnits", mixUnit_);

		// Set by the dictionary coroutine, which runs alongside the combine request; it is awaited
		// only after the icon load.
		bool dictionary = false;
		// ユニットの図鑑情報のみ通信
		StartCoroutine(_GetUnitDictionary(delegate() {
			dictionary = true;
		}));

		PresentData present = null;
		// 合成通信
		StartCoroutine(_MixUnit(delegate(PresentData _present) {
			present = _present;
			// Stored as a one-element array; after a gold shortage the array holds a single null.
			intent.putObject("GatshaPresent", new PresentData[]{present});
			res = true;
		}));

		// Waits for the combine callback. If a non-gold error leaves the user without a retry,
		// this loop never ends, because _MixUnit does not call back then.
		while (!res) {
			yield return 0;
		}
		// res is reset so it can be reused to wait for the icon load.
		res = false;
		
		// A null present only comes from the gold shortage path, where _MixUnit has already opened
		// the shortage window; buttons are re-enabled here.
		if (present == null) {
			cmpBase.DismissLoadingDialgog();
			isOverlap_ = false;
			yield break;
		}

		// 合成でGETユニットのアイコンを取得
		Dictionary<string, Sprite> unitIconList = new Dictionary<string, Sprite>();
		// The reward id selects the master unit's image name, which serves as both the bundle key
		// and the icon dictionary key.
		string imgName = (MasterUnitData.Load())[present.reward_.id_].imgName_;
		UnitAsset.Load(imgName, delegate(UnitAsset _data) {

			// When the load fails, the dictionary stays empty but is still stored and res is still
			// set, so the flow goes on without an icon.
			if (_data.isSuccess()) {
				_data.ReadIconSprite();
				_data.CloseBundle();

				unitIconList.Add(imgName, _data.GetIconSprite());
			}
			// intentにガチャステータスを入れる
			intent.putObject("GatshaUnitIcon", unitIconList);
			res = true;
		});
		
		while (!res) {
			yield return 0;
		}
		
		// If the dictionary request failed and was not retried, this loop waits indefinitely.
		while (!dictionary) {
			yield return 0;
		}
		res = false;
		
		yield return 0;
		cmpBase.DismissLoadingDialgog();
		// From OnClickPositiveButton, this callback deducts gold and changes scene.
		_load();
	}

	/// <summary>
	/// Sends the combine request for the first two selected units. On success it passes the present
	/// to _load, and on ERR_UNIT_NOT_ENOUGH_MONEY it opens the shortage window and passes null. On
	/// any other error it shows the error dialog, whose positive button starts a fresh _MixUnit
	/// with the same callback, and this instance ends without calling _load.
	/// </summary>
	private IEnumerator _MixUnit(LoadMixItem _load) {
		bool res = false;
		bool error = false;
		PresentData present = null;
		Singleton<Connector>.instance.MixUnit(delegate(Response _res) {
			if(_res.isSuccess()) {
				present = _res.ReadPresent();
				res = true;
			}
			else {
				res = true;
				error = true;

				// err stays 0 when the response carries no resultInfo_.
				int err = 0;
				if (_res.resultInfo_ != null) {
					err = _res.resultInfo_.err_code_;
				}

				if (err == (int)ErrorCode.ERR_UNIT_NOT_ENOUGH_MONEY) {
					// 所持ゴールド足りなかった
					OpenGoldLackWindow(totalGold_);	// ゴールド不足
					_load(null);
				}
				else {
					Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
						if (_type == DialogButtonType.Positive) {
							//INFO リトライ処理
							StartCoroutine(_MixUnit(_load));
						}
					});
				}
			}
		}, selectUnitData_[0].partyId_, selectUnitData_[1].partyId_);
		
		while (!res) {
			yield return 0;
		}
		
		if (error) {
			yield break;
		}

		_load(present);
	}

	/// <summary>
	/// Fetches the unit dictionary and stores its "history" int array under "OpenIds" in the Gatsha
	/// intent. On failure, the error dialog's positive button shows the loading dialog again and
	/// restarts this coroutine with the same callback; this instance ends without calling _load.
	/// </summary>
	private IEnumerator _GetUnitDictionary(LoadEnd _load) {
		//intentがない場合に生成する
		IntentManager manager = Singleton<IntentManager>.instance;
		
		IntentManager.Intent intent = manager.getIntent("Gatsha");
		if (intent == null) {
			intent = new IntentManager.Intent();
			manager.putIntent("Gatsha", intent);
			intent = manager.getIntent("Gatsha");
		}

		bool res = false;
		bool error = false;
		// 図鑑情報の取得
		Singleton<Connector>.instance.GetUnitDictionary(delegate(Response _res) {

			if (_res.isSuccess()) {
				// intentに図鑑情報を入れる
				intent.putObject("OpenIds", _res.json_.GetIntArray("history"));
				
				res = true;
			}
			else {
				res = true;
				error = true;
				
				Singleton<Connector>.instance.LaunchError(_res, GameObject.Find("UI Root"), delegate(DialogButtonType _type) {
					if (_type == DialogButtonType.Positive) {
						//INFO リトライ処理
						CmpBaseScene cmpBase = GameObject.Find("RootObject/Script").GetComponent<CmpBaseScene>();
						cmpBase.ShowLoadingDialog();

						StartCoroutine(_GetUnitDictionary(_load));
					}
				});
			}
		});
		
		while (!res) {
			yield return 0;
		}
		
		if (error) {
			yield break;
		}
		
		_load();
	}


	/// <summary>
	/// ウインドウの中身を変更
	/// </summary> 
	public void SetData( MixUnitObject[] _mixUnit , int _gold, AllInOneUnitData[] _selectUnit) 
	{
		//これはウインドウ内の記述だからここで受けようが受けまいが自分の責任
		for( var i = 0; i < mixUnit_.Length; i++ )
		{
			//セットされる順番は選択した順番ではないのでわざわざbreak するように記述する必要はない
			mixUnit_[i].SetData(_mixUnit[i]);
		}
		// Keeps a reference to the caller's array; the array is not copied.
		selectUnitData_ = _selectUnit;

		totalGold_ = _gold;

		//値段の入力
		windowUISprite_.transform.Find("FrameCost/LabelCostValue").GetComponent<UILabel>().text = string.Empty + _gold;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void OpenWindow() 
	{
		// Visibility is controlled by position: zero shows the window and y=1000 hides it, with no
		// deactivation.
		transform.localPosition = VisibleAnchor;
		Open();
	}

	/// <summary>
	/// 閉める
	/// </summary>
	public void SetHide() 
	{
		transform.localPosition = InvisibleAnchor;
	}

	private void GoResult() 
	{
		// BGM stops with zero fade time before the fade flag is set and the result scene is
		// loaded.
		Singleton<SoundManager>.instance.StopBGM(0f);
		Singleton<FadeManager>.instance.sceneFadeOutOptional_ = true;
		Singleton<FadeManager>.instance.LoadLevel("GatshaResultScene");
	}

	/// <summary>
	/// 右上閉じるボタン
	/// </summary>
	public void OnClickCloseButton() 
	{
		if(isOverlap_){ return; }
		isOverlap_ = true;
		// An empty delegate means nothing extra runs after closing; the negative button behaves
		// identically.
		closeFinishDelegate_ = delegate(){};
		Close();
	}
	/// <summary>
	/// やめるボタン
	/// </summary>
	public void OnClickNegativeButton() 
	{
		if(isOverlap_){ return; }
		isOverlap_ = true;
		closeFinishDelegate_ = delegate(){};
		Close();
	}
	/// <summary>
	/// 決定ボタン
	/// </summary>
	public void OnClickPositiveButton() 
	{
		if(isOverlap_){ return; }
		TraceLogUtility.Log("total:" + totalGold_ + ",MyGold:" + Singleton<UserDataManager>.instance.Gold);

		// Equal gold is enough; for example, a cost of 300 with 300 gold proceeds.
		if (totalGold_ <= Singleton<UserDataManager>.instance.Gold) {
			//ゴールドを買えるだけの個数を持っていたら
			StartCoroutine(_GoMixUnit(delegate() {
				Singleton<UserDataManager>.instance.Gold -= totalGold_;
				
				GoResult();
			}));
			// Set only on the combine branch, so after the shortage window the confirm button
			// still responds.
			isOverlap_ = true;
		}
		else {
			OpenGoldLackWindow(totalGold_);	// ゴールド不足
		}
	}
	
	/// <summary>
	/// ゴールドが足りない時に表示するウィンドウ
	/// </summary>
	/// <param name="_cost">消費予定ポイント数</param>
	public void OpenGoldLackWindow(int _cost) {
		// The prefab loads through a callback and is attached under "UI Root" before its component
		// is opened.
		Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIGoldLackWindow.PrefabPath, delegate(GameObject _prefab) {
			GameObject root_ui = GameObject.Find("UI Root");
			GameObject summon_window = NGUITools.AddChild(root_ui, _prefab);
			
			StartCoroutine(_OpenGoldLackWindow(summon_window, _cost));
		});
	}

	/// <summary>
	/// ゴールド不足ウィンドウが生成出来るまで待つ
	/// </summary>
	/// <param name="_obj">ゴールド不足ウィンドウのオブジェクト</param>
	/// <param name="_cost">消費予定ポイント数</param>
	private IEnumerator _OpenGoldLackWindow(GameObject _obj, int _cost) {
		// One frame passes before the new window's component is fetched and opened.
		yield return 0;
		
		var cmpGoldLackWindow = _obj.GetComponent<CmpUIGoldLackWindow>();
		if (cmpGoldLackWindow != null) {
			var cmpBase = GameObject.Find("RootObject/Script").GetComponent<CmpBaseScene>();
			cmpGoldLackWindow.OpenWindow(cmpBase, _cost);
		}
	}
}
