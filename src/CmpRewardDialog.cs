/*
 * Shows one reward in a dialog: a framed icon, rarity and job-type marks, a count, and a name that
 * a tween reveals while the icon is pressed. SetRewardItem stores the reward, clears the previous
 * icon through InitIcon, writes the count at once and starts the IconSetup coroutine. IconSetup
 * loads assets over several frames, fills either the unit layout or the item layout, and then
 * reports to the caller's callback. rewardData_ must be set before that coroutine runs, since
 * IconSetup and SetOtherIcon read it. Touch events on the frame reach OnUITouch, which starts
 * ShowItemName to drive the name tween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CmpRewardDialog : CmpUIDialog
{
	public UISprite frameSprite_ = null;
	public UI2DSprite rewardItem_ = null;
	public UILabel itemCountLabel_ = null;
	public UILabel itemNameLabel_ = null;
	public CmpUITweenControl itemTween_ = null;
	public UILabel itemLabel_ = null;
	public UISprite itemRaritySprite_ = null;
	public UI2DSprite itemUnitTypeSprite_ = null;

	/// <summary>
	/// Created on the frame the first time a unit reward is shown, then reused and switched on or
	/// off for later rewards.
	/// </summary>
	CmpUnitIconEvolution	cmpIconEvolution_	= null;

	//アイコンにマウスを合わせて名前を表示
	CmpUITouch iconTouch_ = null;

	/// <summary>
	/// Set by SetRewardItem; IconSetup and SetOtherIcon read its type, id and volume.
	/// </summary>
	private RewardData rewardData_ = null;

	//職業アイコン
	private UnitOptionAsset unitOptionAsset_ = null;

	//=========================================================================
	// 削除処理
	//=========================================================================
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The atlas is cleared through frameSprite_, so that field must still be assigned when the
		// component is destroyed.
		frameSprite_.atlas = null;
		frameSprite_ = null;

		rewardItem_ = null;
		itemCountLabel_ = null;
		itemTween_ = null;
		itemLabel_ = null;
		iconTouch_ = null;
		rewardData_ = null;

		itemNameLabel_ = null;

		itemRaritySprite_ = null;
		itemUnitTypeSprite_ = null;
		cmpIconEvolution_ = null;

		//職業アイコン
		if(unitOptionAsset_ != null)
		{
			// The job-icon asset is loaded once and shared by every reward this dialog shows, so
			// it is released only here.
			unitOptionAsset_.Clear();
			unitOptionAsset_ = null;
		}
	}

	//=========================================================================
	// 開始処理
	//=========================================================================
	void Start()
	{
		// The touch component must sit on the same object as frameSprite_; without it, pressing
		// the icon never shows the name.
		iconTouch_ = frameSprite_.GetComponent<CmpUITouch>();
		if(iconTouch_)
		{
			iconTouch_.uiTouchDelegate_ = OnUITouch;
		}

		if(itemTween_ != null)
		{
			// Together with the blank label, this keeps the name hidden until IconSetup writes the
			// text and a press plays the tween.
			itemTween_.Skip(false);
		}
		if(itemLabel_ != null)
		{
			itemLabel_.text = string.Empty;
		}
	}

	//=========================================================================
	// 毎フレーム呼ばれる関数
	//=========================================================================
	void Update()
	{
	}

	//=========================================================================
	// 報酬のセットアップ
	//=========================================================================
	public void SetRewardItem(RewardData _reward ,System.Action<bool> _callback)
	{
		// Stored first because the coroutine started below reads rewardData_ rather than a
		// parameter.
		rewardData_ = _reward;

		// Clearing now keeps the previous reward's icon from showing while the new assets load
		// over the next frames.
		InitIcon();
		StartCoroutine(IconSetup(_callback));

		int volume = _reward.volume_;

		//報酬個数
		if(itemCountLabel_)
		{
			// A single item shows no count and any other volume shows it, so 3 gives "x3" and 0
			// gives "x0". This label is set at once, before the icon is ready.
			if(volume == 1)
			{
				itemCountLabel_.text = string.Empty;
			}
			else
			{
				itemCountLabel_.text = string.Format("x{0}" ,volume);
			}
		}
	}

	//=========================================================================
	// アイコンのセットアップ
	//=========================================================================
	IEnumerator IconSetup(System.Action<bool> _callback)
	{
		// Each yield return 0 waits one frame, spreading the loading work out.
		yield return 0;

		bool ret = true;
		string iconName = string.Empty;
		string itemName = string.Empty;

		//ユニットの場合
		if(rewardData_.type_ == RewardData.TYPE.Unit)
		{
			//MasterDataをロードする
			Dictionary<int, MasterUnitData> master = MasterUnitData.Load();
			MasterUnitData masterUnit = null;

			int unitId = rewardData_.id_;

			UnitParam.UNIT_TYPE unitType = UnitParam.UNIT_TYPE.HEAVY;
			UnitParam.UNIT_RARITY unitRarity = UnitParam.UNIT_RARITY.N;

			// An id missing from the master table leaves the name and icon name empty and the type
			// and rarity at HEAVY and N. Loading still goes on with those values.
			if(master.ContainsKey(unitId))
			{
				masterUnit = master[unitId];
			}

			if(masterUnit != null)
			{
				itemName = masterUnit.name_;
				iconName = masterUnit.imgName_;
				unitType = masterUnit.unitType_;
				unitRarity = masterUnit.rarity_;
			}

			yield return 0;

			//アイコンの画像を取る
			bool fin = false;
			UnitAsset asset = null;
			// The load reports through a callback, and the fin flag it sets lets the loop below
			// wait frame by frame.
			UnitAsset.Load(iconName ,delegate(UnitAsset _data) {
				asset = _data;
				fin = true;
				return;
			});

			//終わるのを待つ
			while(!fin)
			{
				yield return 0;
			}
			
			// fin is reused for the second wait, so it has to be reset before the type-icon
			// coroutine starts.
			fin = false;
			Sprite typeIcon = null;

			//プレイヤーユニットの職業
			StartCoroutine(GetUnitTypeSprite(delegate(Sprite _sprite){
				typeIcon = _sprite;
				fin = true;
				return;
			},unitType));

			//終わるのを待つ
			while(!fin)
			{
				yield return 0;
			}

			if(asset != null)
			{
				//アイコン
				Sprite iconSprite = null;

				// One frame passes between reading the icon and fetching it with GetIconSprite.
				asset.ReadIconSprite();
				yield return 0;

				iconSprite = asset.GetIconSprite();
				SetUnitIcon(iconSprite ,typeIcon ,unitRarity);
			}


			// Built only once and sized to the frame's width. Later unit rewards switch it back on
			// and pass it the new master data.
			if(cmpIconEvolution_ == null)
			{
				if(frameSprite_)
				{
					float		size	= 100.0f;

					size		= frameSprite_.width;	

					cmpIconEvolution_ = CmpUnitIconEvolution.CreateUnitFaceIconEvolution(frameSprite_.gameObject ,masterUnit ,size);
					cmpIconEvolution_.SetDepth(10);
				}
			}
			else
			{  
				cmpIconEvolution_.gameObject.SetActive(true);
				cmpIconEvolution_.SetEvolution(masterUnit ,false);    
			}
		}
		//ユニット以外の場合
		else
		{
			// Both names come from RewardData.GetIconName, and the frame sprite itself becomes the
			// item's icon.
			RewardData.GetIconName(rewardData_, ref iconName ,ref itemName);
			
			yield return 0;
			
			SetOtherIcon(iconName);

			// Hidden so that an evolution icon left from an earlier unit reward does not cover the
			// item.
			if(cmpIconEvolution_ != null)
			{
				cmpIconEvolution_.gameObject.SetActive(false);
			}
		}

		//名前
		if(itemNameLabel_ != null)
		{
			// Unlike the count label, this shows the volume whenever it is positive: a volume of 1
			// gives "Name x1", and 0 or less shows only the name.
			if(0 < rewardData_.volume_)
			{
				itemNameLabel_.text = string.Format("{0} x{1}" , itemName ,rewardData_.volume_);
			}
			else
			{
				itemNameLabel_.text = itemName;
			}
		}

		//名前
		if(itemTween_ != null)
		{
			itemTween_.Skip(false);
		}
		if(itemLabel_ != null)
		{
			// itemLabel_ gets the bare name, without any count.
			itemLabel_.text = itemName;
		}

		//終了
		yield return 0;

		// ret is never set to false, so the callback receives true once setup ends.
		if(_callback != null)
		{
			_callback(ret);
		}
	}

	//=========================================================================
	// 報酬テキストのセットアップ
	//=========================================================================
	public void SetRewardText(string _text)
	{
		// textLabel_ is inherited; if it is not set, the text is ignored.
		if(textLabel_)
		{
			textLabel_.text = _text;
		}
	}

	//=========================================================================
	// アイコンの初期化
	//=========================================================================
	void InitIcon()
	{
		//枠
		if(frameSprite_)
		{
			//SpriteNameでちゃんとした画像を探してみる
			frameSprite_.spriteName = "icon_waku";
		}

		//アイコン
		if(rewardItem_)
		{
			// Every part used by either layout is reset here: the unit icon is cleared and hidden,
			// the rarity and job marks are emptied and the evolution icon is turned off.
			rewardItem_.sprite2D = null;
			rewardItem_.enabled = false;
		}

		//レアリティ
		if(itemRaritySprite_)
		{
			itemRaritySprite_.spriteName = string.Empty;
		}

		//職業
		if(itemUnitTypeSprite_)
		{
			itemUnitTypeSprite_.sprite2D = null;
		}

		//進化アイコン
		if(cmpIconEvolution_ != null)
		{
			cmpIconEvolution_.gameObject.SetActive(false);
		}
	}

	//=========================================================================
	// アイコンのセットアップ
	//=========================================================================
	void SetUnitIcon(Sprite _sprite ,Sprite _typeIcon , UnitParam.UNIT_RARITY _rarity)
	{
		//枠
		if(frameSprite_)
		{
			//UnitAtlasから持ってきてみる
			if(frameSprite_.atlas != null && frameSprite_.atlas.GetSprite("icon_waku") != null)
			{
				// If the frame's current atlas already holds "icon_waku", it is replaced with the
				// UI atlas prefab at HuntingResultScene.UI_ATLAS_PATH before the frame name is
				// set.
				GameObject uiObj = Singleton<ResourceLoader>.instance.GetPrefab(HuntingResultScene.UI_ATLAS_PATH);
				frameSprite_.atlas = uiObj.GetComponent<UIAtlas>();
			}

			//SpriteNameでちゃんとした画像を探してみる
			frameSprite_.spriteName = "icon_waku";
		}

		//アイコン
		if(rewardItem_)
		{
			// InitIcon hid the portrait, so it is enabled again here.
			rewardItem_.sprite2D = _sprite;
			rewardItem_.enabled = true;
		}

		//レアリティ
		if(itemRaritySprite_)
		{
			// Rarity sprite names count from 1: an enum value of 0 gives "lea_1" and a value of 2
			// gives "lea_3".
			itemRaritySprite_.spriteName = "lea_"+((int)_rarity +1);
		}

		//職業
		if(itemUnitTypeSprite_)
		{
			itemUnitTypeSprite_.sprite2D = _typeIcon;
		}
	}

	//=========================================================================
	// アイコンのセットアップ
	//=========================================================================
	void SetOtherIcon(string _spriteName)
	{
		//枠
		if(frameSprite_)
		{
			//素材
			if(rewardData_.type_ == RewardData.TYPE.Fitment ||
			   rewardData_.type_ == RewardData.TYPE.Material)
			{
				// The manager's atlas is used only if it holds this sprite; otherwise the frame
				// keeps its current atlas.
				Singleton<MaterialIconManager>.instance.GetIconAtlas(delegate(UIAtlas _atlas){
					if(_atlas != null && _atlas.GetSprite(_spriteName) != null)
					{
						frameSprite_.atlas = _atlas;
					}
					return;
				});
			}
			else
			{
				//Atlasが漏れていそうなのでUnitAtlasから持ってきてみる
				GameObject uiObj = Singleton<ResourceLoader>.instance.GetPrefab(HuntingResultScene.UI_ATLAS_PATH);
				frameSprite_.atlas = uiObj.GetComponent<UIAtlas>();
			}

			// Naming the frame after the item's icon makes the frame itself show the item.
			frameSprite_.spriteName = _spriteName;
			frameSprite_.enabled = true;
		}

		//アイコン
		if(rewardItem_)
		{
			// The unit-only parts are cleared, since the item icon lives in the frame sprite.
			rewardItem_.sprite2D = null;
			rewardItem_.enabled = false;
		}

		//レアリティ
		if(itemRaritySprite_)
		{
			itemRaritySprite_.spriteName = string.Empty;
		}

		//職業
		if(itemUnitTypeSprite_)
		{
			itemUnitTypeSprite_.sprite2D = null;
		}
	}

	//=========================================================================
	// 表示タイミングを計る
	//=========================================================================
	IEnumerator ShowItemName(bool _show)
	{
		// The tween starts one frame after the touch event.
		yield return 0;

		if(itemTween_ != null)
		{
			itemTween_.Play(_show);
		}
	}

	//=========================================================================
	// ユニットのアイコンスプライトを取ってくる
	//=========================================================================
	IEnumerator GetUnitTypeSprite(Action<Sprite> _callback ,UnitParam.UNIT_TYPE _type)
	{
		//取得
		if(unitOptionAsset_ == null)
		{
			// Runs only on the first call. Later calls skip straight to GetIcon with the stored
			// asset.
			bool ret = false;

			UnitOptionAsset.Load(delegate(UnitOptionAsset _data){
				ret = true;
				unitOptionAsset_ = _data;
				return;
			} ,false);

			while(!ret)
			{
				yield return 0;
			}  

			//バンドル読み込み
			if(unitOptionAsset_ != null)
			{
				// Icons are read before the bundle is closed, so GetIcon works from the loaded
				// data afterwards.
				yield return StartCoroutine( unitOptionAsset_.ReadIcon() );
				unitOptionAsset_.CloseBundle();
			}
		}

		//セット
		if(unitOptionAsset_ != null)
		{
			// The callback runs only when the asset is present.
			Sprite spr = unitOptionAsset_.GetIcon(_type);
			_callback(spr);
		}
	}

	//=========================================================================
	// 接続
	//=========================================================================
	public void OnUITouch(CmpUITouch _myTouch,bool _isDown)
	{
		//報酬にマウスを合わせた時に名前一覧を表示する
		if(iconTouch_ && iconTouch_.Equals(_myTouch))
		{
			// Only the frame's own touch component counts, and its press state goes straight to
			// the tween.
			StartCoroutine (ShowItemName (_isDown));
		}
	}
}
