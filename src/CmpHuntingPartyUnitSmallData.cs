/*
 * Fills a compact unit panel with name, level, portrait, type icons and three main stats, tinting
 * each stat that equipment changes. Awake hides the optional sub-type icon until SetData supplies
 * a sprite.
 */
using UnityEngine;

// 行動選択時の小データ
public class CmpHuntingPartyUnitSmallData : MonoBehaviour {
	// インスペクタ限定処理で変えられる
	public UILabel label_level_;
	public UILabel label_name_;
	public UILabel label_stamina_;
	public UILabel label_attack_;
	public UILabel label_guard_;
	public UI2DSprite faceSprite_;
	public UI2DSprite typeIcon_;
    public UI2DSprite typeIconSub_;// 追加タイプのアイコン
	public UISprite attribute_;

	void Awake()
	{
        if (typeIconSub_) {
            typeIconSub_.enabled = false;
        }
	}


	void Start () {}



	// テキスト設定
	public void SetData(AllInOneUnitData _data, bool _friend,
		Sprite _face, Sprite _type, Sprite _subType = null)
	{
		// テキスト等代入
		faceSprite_.sprite2D = _face;
		
		// インデックスアクセスによる情報設定
		string[] setList = new string[]{string.Empty, "0", "0", "0", "0"};
		// With no unit, the name is blank or the friend label, and the stats keep their "0"
		// defaults, so the level reads LV.0.
		if(_data == null)
		{
			setList[0] = string.Empty;
			if(_friend)
			{
				setList[0] = "フレンド";
			}
		}
		else
		{
			// Name priority rises from the master name, to the friend's own name, to the user's
			// name when the unit is the player.
			setList [0] = _data.master_.name_;
			if(_friend)
			{
				setList[0] = _data.name_;
			}
			if(_data.IsPlayer())
			{
				setList[0] = Singleton<UserDataManager>.instance.UserName;
			}
			
			setList[1] = string.Empty + _data.lv_;
			
			setList[2] = string.Empty + _data.hp_;
			setList[3] = string.Empty + _data.atk_;
			setList[4] = string.Empty + _data.def_;
			
			if(_data.fitmentData_ != null)
			{
				int[] unitStatusInfo =
				{
					_data.hp_,
					_data.atk_,
					_data.def_,
				};
                // # 装備の補正
                int[] statusInfoList =
				{
					 _data.fitmentData_.hp_,
					 _data.fitmentData_.atk_,
					 _data.fitmentData_.def_,
				};
				// Each stat with a non-zero equipment modifier shows base plus modifier in NGUI
				// colour markup: red when it lowers the stat, green when it raises it. Hp 100 with
				// -10 becomes [ff0000]90[-]. Entries are offset by 2 because slots 0 and 1 hold
				// the name and level.
				for(int i = 0; i < statusInfoList.Length; ++i)
				{
					// #ステータスは装備による変化なしを除く
                    if (statusInfoList[i] == 0) continue;

                    if (statusInfoList[i] < 0) // #ステータスが下がる場合
                    { 
                        // 赤色
                        setList[i + 2] = "[ff0000]" + (unitStatusInfo[i] + statusInfoList[i]) + "[-]";
                    }
                    else
                    { 
                        setList[i + 2] = "[00ff00]" + (unitStatusInfo[i] + statusInfoList[i]) + "[-]";
                    }
				}
			}
		}

		// Texting
		label_name_.text = setList[0];
		label_level_.text = "LV." + setList[1];
		label_stamina_.text = setList[2];
		label_attack_.text = setList[3];
		label_guard_.text = setList[4];
		// 面画像
		faceSprite_.sprite2D = _face;
		// アイコン
		typeIcon_.sprite2D = _type;

        // サブタイプ
        if (typeIconSub_ && _subType != null) {
			// The sub-type icon needs both the component and a sprite; otherwise it is hidden, so
			// a sub-type from an earlier call never stays visible.
			typeIconSub_.enabled = true;
			typeIconSub_.sprite2D = _subType;
		}
		else if (typeIconSub_) {
			typeIconSub_.enabled = false;
		}
		// 背景
		string imgPath = "frame_008";
		if(_friend)
		{
			// Friend panels use the frame_010 background instead of frame_008.
			imgPath = "frame_010";
		}
		attribute_.spriteName = imgPath;
    }
}
