/*
 * Drives one gacha panel. SetData stores the gacha record, the owning scene and the type. It fills
 * the name, the description and the end-date label, then SetTypeGatha hides the children that
 * don't match the cost type. SetFriendPoint or SetStone later stores the player's balance in
 * numUseItem_ and updates the button sprites and cost texts. TapConfirmationButton reads that
 * balance back to work out the play count and cost for the confirmation window. SetData must run
 * before any method that reads gatshaData_. While tutorialPlayeDelegate_ is set, the web and shop
 * windows stay closed and a single stone play fires the tutorial callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

using API;



/// <summary>
/// ガチャ表示の管理クラス
/// </summary>
public class CmpGatshaItem : MonoBehaviour
{

	/// <summary>
	/// ガチャ種類
	/// </summary>
	public enum GathaType
	{
		Normal = 0,
		Event = 1,
		Limit = 2,
	}

	// チュートリアルDelegate
	public delegate void TutorialPlayDelegate();
	/// <summary>
	/// Set only by SetTutorial. When it is non-null, TapWebButton and OpenShopWinodw do nothing,
	/// and confirming a single stone play invokes it.
	/// </summary>
	public TutorialPlayDelegate tutorialPlayeDelegate_;


	GathaType type_;
	API.GashaponData gatshaData_;
	CmpGatshaSceneMain cmpBaseScene_;

	/// <summary>
	/// バナー
	/// </summary>
	public CmpGatshaBanner cmpBanner_;

	/// <summary>
	/// ガチャ名
	/// </summary>
	public UILabel label_gathaName_;

	/// <summary>
	/// 説明
	/// </summary>
	public UILabel label_gathaText_;

	/// <summary>
	/// 残り日数
	/// </summary>
	public UILabel label_timeLimit_;

	/// <summary>
	/// 説明スクロールビュー
	/// </summary>
	public UIScrollView textScrollView_;

	/// <summary>
	/// ポイントフレーム
	/// </summary>
	public GameObject objPointFrame_;

	/// <summary>
	/// 回すボタン
	/// </summary>
	public GameObject objPlayButton_;

	/// <summary>
	/// すべて見る/詳細見る
	/// </summary>
	public GameObject objAllDatailButton_;

	/// <summary>
	/// チュートリアルオフ可能なボタン
	/// </summary>
	public BoxCollider[] tutorialOffButton_;



	/// <summary>
	/// Last balance passed to SetFriendPoint or SetStone. It stays 0 until one of them runs, and
	/// TapConfirmationButton divides it by cost_one_ to get the friend-point play count.
	/// </summary>
	int numUseItem_ = 0;



	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}



	/// <summary>
	/// ガチャデータ設定
	/// </summary>
	/// <param name="_cmpBase">ガチャシーンコンポーネント</param>
	/// <param name="_gatha">ガチャデータ</param>
	/// <param name="_type">ガチャ種類</param>
	public void SetData(CmpGatshaSceneMain _cmpBase, API.GashaponData _gatha, GathaType _type)
	{
		this.type_ = _type;
		this.gatshaData_ = _gatha;
		this.cmpBaseScene_ = _cmpBase;

		this.label_gathaName_.text = _gatha.name_;
		this.label_gathaText_.text = _gatha.description_;

		this.textScrollView_.ResetPosition();

		string strLimit = string.Empty;

        // available_end_ is nullable. With no end date the string stays empty and the label is
        // hidden below.
        if(_gatha.available_end_ != null)
		{
			strLimit += GetStringDateTime(_gatha.available_end_.Value) + "まで";
		}

		// The label is only hidden or filled here; a filled label's active state is left as it
		// was.
		if (strLimit.Length == 0)
		{
			this.label_timeLimit_.gameObject.SetActive(false);
		}
		else
		{
			this.label_timeLimit_.text = strLimit;
		}

		this.SetTypeGatha();
    }



	/// <summary>
	/// ガチャタイプ設定
	/// </summary>
	void SetTypeGatha()
	{
		// Only FriendPoint and Stone are handled. Any other cost type leaves every child as the
		// prefab set it.
		switch (this.gatshaData_.cost_type_)
		{
			case API.GashaponData.COSTTYPE.FriendPoint:
				{
					this.objPointFrame_.transform.FindChild("Stone").gameObject.SetActive(false);
					this.objPlayButton_.transform.FindChild("Stone").gameObject.SetActive(false);

					this.objAllDatailButton_.transform.FindChild("Other").gameObject.SetActive(false);

					// The detail button shows only when the gacha has a nonzero noticeId_.
					this.objAllDatailButton_.transform.FindChild("Datail").gameObject.SetActive(this.gatshaData_.noticeId_ != 0);

					// dayFirst_one_ decides which of the First and NoneFirst variants stays
					// visible on the friend button.
					if (this.gatshaData_.dayFirst_one_)
					{
						this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst").gameObject.SetActive(false);
					}
					else
					{
						this.objPlayButton_.transform.FindChild("Friend/Multiple/First").gameObject.SetActive(false);
					}
				}
				break;
			case API.GashaponData.COSTTYPE.Stone:
				{
					this.objPointFrame_.transform.FindChild("Friend").gameObject.SetActive(false);
					this.objPlayButton_.transform.FindChild("Friend").gameObject.SetActive(false);

					/// 精霊石1回
					{
						UILabel label = this.objPlayButton_.transform.FindChild("Stone/One/Value").GetComponent<UILabel>();

						// first_one_ is checked before dayFirst_one_. SetStone and
						// TapConfirmationButton use the same order, so the label matches the price
						// actually charged.
						if (this.gatshaData_.first_one_)
						{
							label.text = "([ffff00]初回[-]精霊石[ffff00]" + this.gatshaData_.cost_first_one_.ToString() + "個[-])";
							this.objPlayButton_.transform.FindChild("Stone/One/Line").gameObject.SetActive(false);
							this.objPlayButton_.transform.FindChild("Stone/One/Ballon").gameObject.SetActive(false);
						}
						else
						{
							if (this.gatshaData_.dayFirst_one_)
							{
								// The day-first case shows both the normal and the discounted cost
								// and keeps the Sale, Line and Ballon markers visible.
								label.text = "(精霊石[ffff00] " + this.gatshaData_.cost_one_.ToString() + "個 " + this.gatshaData_.cost_dayFirst_one_.ToString() + "個[-])";
							}
							else
							{
								label.text = "(精霊石[ffff00]" + this.gatshaData_.cost_one_.ToString() + "個[-])";
								this.objPlayButton_.transform.FindChild("Stone/One/Sale").gameObject.SetActive(false);
								this.objPlayButton_.transform.FindChild("Stone/One/Line").gameObject.SetActive(false);
								this.objPlayButton_.transform.FindChild("Stone/One/Ballon").gameObject.SetActive(false);
							}
						}
					}

					/// 精霊石複数回
					{
						UILabel label = this.objPlayButton_.transform.FindChild("Stone/Multiple/Value").GetComponent<UILabel>();

						if (this.gatshaData_.first_ten_)
						{
							label.text = "([ffff00]初回[-]精霊石[ffff00]" + this.gatshaData_.cost_first_ten_.ToString() + "個[-])";
						}
						else
						{
							label.text = "(精霊石[ffff00]" + this.gatshaData_.cost_ten_.ToString() + "個[-])";
							this.objPlayButton_.transform.FindChild("Stone/Multiple/Sale").gameObject.SetActive(false);
						}


						// The bonus balloon follows bonus_, and its text is the numeric
						// bonus_type_.
						this.objPlayButton_.transform.FindChild("Stone/Multiple/Ballon").gameObject.SetActive(this.gatshaData_.bonus_);

						if (this.gatshaData_.bonus_)
						{
							this.objPlayButton_.transform.FindChild("Stone/Multiple/Ballon/Ballon/Value").GetComponent<UILabel>().text
								= this.gatshaData_.bonus_type_.ToString();
						}
					}

					this.objAllDatailButton_.transform.FindChild("Other").gameObject.SetActive(true);
					this.objAllDatailButton_.transform.FindChild("Datail").gameObject.SetActive(this.gatshaData_.noticeId_ != 0);
				}
				break;
		}
	}



	/// <summary>
	/// 友軍ポイント設定
	/// </summary>
	/// <param name="_point">ポイント</param>
	public void SetFriendPoint(int _point)
	{
		this.numUseItem_ = _point;

		this.objPointFrame_.transform.FindChild("Friend/Value").GetComponent<UILabel>().text = _point.ToString();


		if (!this.gatshaData_.dayFirst_one_)
		{
			TraceLogUtility.Log(this.gatshaData_.cost_one_ + string.Empty);

			// Example: a balance of 350 with cost_one_ 100 gives 3 plays. A balance of 1500 gives
			// 15, capped to 10. A cost of 0 yields 10 directly and avoids a division by zero. None
			// of this runs when dayFirst_one_ is set.
			int _numPlay = this.gatshaData_.cost_one_ == 0 ? 10 : _point / this.gatshaData_.cost_one_;
			if (_numPlay >= 10)
			{
				_numPlay = 10;
			}


			// With too few points the button still shows one play but switches to the "off"
			// sprites, so it looks disabled.
			if (_numPlay == 0)
			{
				_numPlay = 1;
				this.objPlayButton_.transform.FindChild("Friend/Multiple").GetComponent<UISprite>().spriteName = "gacha_off";
				this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Number/Value1").gameObject.SetActive(false);
				this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Number/Value2").GetComponent<UISprite>().spriteName = "gacha_font2_1";
				this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Number/Num").GetComponent<UISprite>().spriteName = "gacha_font2";
			}


			int _cost = _numPlay * this.gatshaData_.cost_one_;
			// Below 10 plays the tens digit is hidden and Value2 shows the count, e.g. 3 becomes
			// sprite "gacha_font1_3".
			if (_numPlay != 10)
			{
				this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Number/Value1").gameObject.SetActive(false);
				this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Number/Value2").GetComponent<UISprite>().spriteName = "gacha_font1_" + _numPlay;
			}
			else if (_numPlay == 10 && this.gatshaData_.first_ten_)
			{
				// For a full 10 plays the first-time ten price replaces 10 × cost_one_.
				_cost = this.gatshaData_.cost_first_ten_;
			}

			this.objPlayButton_.transform.FindChild("Friend/Multiple/NoneFirst/Cost").GetComponent<UILabel>().text = "(友軍P [ffff00]" + _cost.ToString() + "P[-])";
		}

	}



	/// <summary>
	/// 精霊石設定
	/// </summary>
	/// <param name="_stone">精霊石</param>
	public void SetStone(int _stone)
	{
		this.numUseItem_ = _stone;

		this.objPointFrame_.transform.FindChild("Stone/Value").GetComponent<UILabel>().text = _stone.ToString();


		// The single-play price prefers first_one_, then dayFirst_one_, then cost_one_. For
		// example, 5 stones against a first-time price of 5 enables the button.
		var _costOne = this.gatshaData_.cost_one_;
		if (this.gatshaData_.first_one_)
		{
			_costOne = this.gatshaData_.cost_first_one_;
		}
		else if (this.gatshaData_.dayFirst_one_)
		{
			_costOne = this.gatshaData_.cost_dayFirst_one_;
		}
		// SetConfirmationButton switches the button and its digit sprites between the on and off
		// sets.
		SetConfirmationButton(_stone >= _costOne, this.objPlayButton_.transform.FindChild("Stone/One").GetComponent<UISprite>());



		var _costTen = this.gatshaData_.cost_ten_;
		if (this.gatshaData_.first_ten_)
		{
			_costTen = this.gatshaData_.cost_first_ten_;
		}
		SetConfirmationButton(_stone >= _costTen, this.objPlayButton_.transform.FindChild("Stone/Multiple").GetComponent<UISprite>());
	}



	/// <summary>
	/// バナー設定
	/// </summary>
	public void SetBanner(Sprite[] _banner)
	{
		// A null array leaves the current banner unchanged.
		if (_banner == null)
		{
			return;
		}

		this.cmpBanner_.SetBanner(_banner);
	}



	/// <summary>
	/// 資金決済法リンクタップ
	/// </summary>
	public void TapWebButton(GameObject _obj)
	{
		// Taps are ignored while a tutorial delegate is set.
		if (this.tutorialPlayeDelegate_ == null)
		{
			var _uiRoot = GameObject.Find("UI Root");

			var _uiWindow = NGUITools.AddChild(_uiRoot, Singleton<ResourceLoader>.instance.LoadPrefab(CmpGatshaWebWindow.PrefabPath));
			CmpGatshaWebWindow _cmpWeb = _uiWindow.GetComponent<CmpGatshaWebWindow>();

			// Dispatch goes by the tapped object's name. "Datail" opens the detail page with
			// noticeId_ and the stored detail body, and "SPCMCode" opens that page. Any other name
			// opens the settlement page.
			if (_obj.name == "Datail")
			{
				_cmpWeb.OpenDatail(this.gatshaData_.noticeId_, Singleton<UserDataManager>.instance.GatshaDetailData.body_);

				if (GoogleAnalyticsManager.Instance != null)
				{
					GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "詳細", 1);
				}
			}
			else
			{
				if (_obj.name == "SPCMCode")
				{
					_cmpWeb.OpenSPCMCode();

					if (GoogleAnalyticsManager.Instance != null)
					{
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "特商法", 1);
					}
				}
				else
				{
					_cmpWeb.OpenSettlement();

					if (GoogleAnalyticsManager.Instance != null)
					{
						GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "資金決済法", 1);
					}
				}
			}
		}
	}



	/// <summary>
	/// 確認ボタンタップ
	/// </summary>
	public void TapConfirmationButton(GameObject _obj)
	{
		var _uiRoot = GameObject.Find("UI Root");

		// Each tap instantiates a new confirmation window under "UI Root".
		var _uiWindow = NGUITools.AddChild(_uiRoot, Singleton<ResourceLoader>.instance.LoadPrefab("Prefabs/Gatsha/GatshaConfirmationWindow"));
		CmpGatshaConfirmationWindow _cmpConfW = _uiWindow.GetComponent<CmpGatshaConfirmationWindow>();

		if (this.gatshaData_.cost_type_ == API.GashaponData.COSTTYPE.FriendPoint)
		{
			if (GoogleAnalyticsManager.Instance != null)
			{
				GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "無料1回ガチャる", 1);
			}

			// This matches the count in SetFriendPoint, except that dayFirst_one_ then forces a
			// single play.
			int _numPlay = this.gatshaData_.cost_one_ == 0 ? 10 : this.numUseItem_ / this.gatshaData_.cost_one_;
			if (_numPlay >= 10)
			{
				_numPlay = 10;
			}

			if (this.gatshaData_.dayFirst_one_)
			{
				_numPlay = 1;
			}


			// A count of 0 is priced as one play. The overrides then apply in order: first_one_,
			// dayFirst_one_, then first_ten_ at 10 plays. Example: cost_one_ 100 and a balance of
			// 250 give 2 plays costing 200.
			int _cost = this.gatshaData_.cost_one_ * ((_numPlay == 0) ? 1 : _numPlay);
			if (this.gatshaData_.first_one_)
			{
				_cost = this.gatshaData_.cost_first_one_;
			}
			else if (this.gatshaData_.dayFirst_one_)
			{
				_cost = this.gatshaData_.cost_dayFirst_one_;
			}
			else if (_numPlay == 10 && this.gatshaData_.first_ten_)
			{
				_cost = this.gatshaData_.cost_first_ten_;
			}

			// Passing 0 makes GetGatshaFirstType use its single-play flags for friend points.
			_cmpConfW.SetData_Friend(this.cmpBaseScene_, this.gatshaData_.id_, this.gatshaData_.name_, _numPlay,
				this.GetGatshaFirstType(0), this.numUseItem_, _cost);

		}
		else
		{
			// Only "One" means a single play; any other tapped name is treated as the ten-play
			// button.
			if (_obj.name == "One")
			{
				if (GoogleAnalyticsManager.Instance != null)
				{
					GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "有料1回ガチャる", 1);
				}

				var _cost = this.gatshaData_.cost_one_;
				if (this.gatshaData_.first_one_)
				{
					_cost = this.gatshaData_.cost_first_one_;
				}
				else if (this.gatshaData_.dayFirst_one_)
				{
					_cost = this.gatshaData_.cost_dayFirst_one_;
				}

				_cmpConfW.SetData_Stone(this.cmpBaseScene_, this.gatshaData_.id_, this.gatshaData_.name_, 1,
				this.GetGatshaFirstType(1), this.numUseItem_, _cost);

				// The tutorial callback runs before the window is switched into tutorial mode, and
				// only on the single stone play.
				if (this.tutorialPlayeDelegate_ != null)
				{
					this.tutorialPlayeDelegate_();
					_cmpConfW.SetTutorial();
				}
			}
			else
			{
				if (GoogleAnalyticsManager.Instance != null)
				{
					GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "有料10回ガチャる", 1);
				}

				bool _first = this.gatshaData_.first_ten_;
				// The ten-play price is cost_first_ten_ while first_ten_ holds, otherwise
				// cost_ten_.
				_cmpConfW.SetData_Stone(this.cmpBaseScene_, this.gatshaData_.id_, this.gatshaData_.name_, 10,
					this.GetGatshaFirstType(10), this.numUseItem_, _first ? this.gatshaData_.cost_first_ten_ : this.gatshaData_.cost_ten_);
			}
		}


		_cmpConfW.Open();
	}


	/// <summary>
	/// チュートリアル再生中設定
	/// </summary>
	public void SetTutorial(TutorialPlayDelegate _delegate)
	{
		this.tutorialPlayeDelegate_ = _delegate;
		// The tutorial disables the ten-stone button and the description's drag collider. Nothing
		// in this class turns them back on.
		this.objPlayButton_.transform.FindChild("Stone/Multiple").GetComponent<BoxCollider>().enabled = false;
		this.gameObject.transform.FindChild("TextScrollView/Panel/draggable").GetComponent<BoxCollider>().enabled = false;
	}


	/// <summary>
	/// DataTime→string
	/// </summary>
	string GetStringDateTime(DateTime _time)
	{
		// A custom format gives year/month/day and 24-hour hour:minute. "/" and ":" are replaced
		// by the current culture's date and time separators.
		return _time.ToString("yyyy/MM/dd HH:mm");
	}



	#region プロパティ
	public GathaType type
	{
		get
		{
			return this.type_;
		}
	}
	#endregion


	/// <summary>
	/// ガチャ回数初回取得
	/// </summary>
	int GetGatshaFirstType(int _num)
	{
		// The function returns 1 for a first-time price, 2 for a day-first price and 0 otherwise.
		// For friend points, 10 checks first_ten_ and any other value checks the single-play
		// flags. For stones only 1 and 10 match, so other values return 0.
		if (this.gatshaData_.cost_type_ == API.GashaponData.COSTTYPE.FriendPoint)
		{
			if (_num == 10)
			{
				if (this.gatshaData_.first_ten_)
				{
					return 1;
				}
			}
			else
			{
				if (this.gatshaData_.first_one_)
				{
					return 1;
				}
				else if (this.gatshaData_.dayFirst_one_)
				{
					return 2;
				}
			}
		}
		else
		{
			if (_num == 1)
			{
				if (this.gatshaData_.first_one_)
				{
					return 1;
				}
				else if (this.gatshaData_.dayFirst_one_)
				{
					return 2;
				}
			}
			else if (_num == 10)
			{
				if (this.gatshaData_.first_ten_)
				{
					return 1;
				}
			}
		}

		return 0;
	}


	public void OpenShopWinodw()
	{
		if (GoogleAnalyticsManager.Instance != null)
		{
			GoogleAnalyticsManager.Instance.LogEvent("行動検証", "ガチャ画面", "購入", 1);
		}

		if (this.tutorialPlayeDelegate_ == null)
		{
			// The prefab loads through a callback. The window is added under "UI Root" and opened
			// a frame later by the coroutine.
			Singleton<ResourceLoader>.instance.LoadPrefab(CmpUIShopWindow.PrefabPath, delegate (GameObject _prefab)
			{
				var _uiRoot = GameObject.Find("UI Root");

				var _uiWindow = NGUITools.AddChild(_uiRoot, _prefab);
				StartCoroutine(this._OpenShopWindow(_uiWindow));
			});


		}
	}


	private IEnumerator _OpenShopWindow(GameObject _obj)
	{
		// Waiting one frame gives the new window's own Start a chance to run before OpenwWindow is
		// called.
		yield return 0;

		var cmpShopWindow = _obj.GetComponent<CmpUIShopWindow>();
		if (cmpShopWindow != null)
		{
			cmpShopWindow.OpenwWindow(this.cmpBaseScene_);

			// The window object is destroyed once its close finishes, so repeated openings don't
			// pile up.
			cmpShopWindow.closeFinishDelegate_ = delegate ()
				{
					UnityEngine.Object.Destroy(_obj);
				};
		}
	}



	public API.GashaponData gatshaData
	{
		get
		{
			return this.gatshaData_;
		}
	}



	public void SetTutorialButton(bool _enabled)
	{
		// An unset array is skipped; otherwise every collider gets the same enabled state.
		if (this.tutorialOffButton_ != null)
		{
			foreach (BoxCollider _box in tutorialOffButton_)
			{
				_box.enabled = _enabled;
			}
		}
	}



	/// <summary>
	/// 確認ボタン状態設定
	/// </summary>
	void SetConfirmationButton(bool _on, UISprite _uiSprite)
	{
		if (_uiSprite == null)
		{
			return;
		}


		// Slot 0 holds the button sprite, and slots 1 to 3 hold its Number/Value1, Number/Value2
		// and Number/Num children. A missing child leaves a null slot that the second loop skips.
		UISprite[] _sprites = new UISprite[4];


		_sprites[0] = _uiSprite;

		for (int i = 0; i < 3; ++i)
		{
			var _path = "Number/";
			switch (i)
			{
				case 0:
					_path += "Value1";
					break;
				case 1:
					_path += "Value2";
					break;
				case 2:
					_path += "Num";
					break;
			}

			UISprite _uiSpr = null;
			var _spral = _uiSprite.transform.FindChild(_path);
			if (_spral != null)
			{
				_uiSpr = _spral.GetComponent<UISprite>();
			}

			_sprites[i + 1] = _uiSpr;
		}


		for (int i = 0; i < _sprites.Length; ++i)
		{
			if (_sprites[i] == null)
			{
				continue;
			}

			string _originalName = string.Empty;
			switch (i)
			{
				case 0:
					// On gives "gacha_on", "gacha_font1_1", "gacha_font1_0" and "gacha_font1". Off
					// swaps in "off" and "font2", so the digits always read 1 and 0.
					_originalName = "gacha_" + (_on ? "on" : "off");
					break;
				case 1:
					_originalName = "gacha_font" + (_on ? "1" : "2") + "_1";
					break;
				case 2:
					_originalName = "gacha_font" + (_on ? "1" : "2") + "_0";
					break;
				case 3:
					_originalName = "gacha_font" + (_on ? "1" : "2");
					break;
			}

			_sprites[i].spriteName = _originalName;


			if (i == 0)
			{
				var _button = _sprites[i].GetComponent<UIButton>();
				if (_button == null)
				{
					continue;
				}
				// normalSprite is updated as well, so the UIButton's normal state keeps showing
				// the on/off sprite rather than the prefab's.
				_button.normalSprite = _originalName;
			}
		}
	}
}
