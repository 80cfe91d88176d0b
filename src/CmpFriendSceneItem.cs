using System;
using UnityEngine;
using Dialog;
using API;

// フレンド検索一画面のサブウィンドウ
public class CmpFriendSceneItem : MonoBehaviour
{
	public GameObject objIcon_;
	public GameObject objFrame_;

	FriendData friendData_;
	CmpFriendSceneMain cmpSceneMain_;
	UI2DSprite typeIcon_;

	CmpFriendSceneMain.Tab tab_;

	void OnDestroy()
	{
		typeIcon_ = null;
	}
	void Start()
	{
	}

	void Update()
	{
	}

	public void SetData(FriendData _friendData, CmpFriendSceneMain.Tab _tab, Sprite _sprite, CmpFriendSceneMain _cmpSceneMain, UnitOptionAsset _optionAsset = null)
	{
		friendData_ = _friendData;
		cmpSceneMain_ = _cmpSceneMain;
		

		// 画像取得
		objIcon_.transform.FindChild("Img").GetComponent<UI2DSprite>().sprite2D = _sprite;
		// Lv取得
		objIcon_.transform.FindChild("Value").GetComponent<UILabel>().text = friendData_.lv_.ToString();

		typeIcon_ = objIcon_.transform.FindChild("TypeIcon").GetComponent<UI2DSprite>();
		if (_optionAsset != null
			&& friendData_ != null && friendData_.master_ != null)
		{
			typeIcon_.sprite2D = _optionAsset.GetIcon(friendData_.master_.unitType_);
		}


		// 表示切り替え
		SetUILabel("Name", friendData_.userName_);
		SetUILabel("Level", friendData_.userLv_.ToString());		
		SetUILabel("LastPlay", LastLoginTime(DateTime.Now, friendData_.loginTime_));

		// ボタンの表示切り替え
		Transform t = transform.FindChild("Frame/Button/" + _tab.ToString());
		if (t)
		{
			t.gameObject.SetActive(true);
		}
		
		tab_ = _tab;
	}

	// ログイン日時を計算
	string LastLoginTime(DateTime _now, DateTime _last)
	{
		TimeSpan temp = _now - _last;
		if(temp.Days > 0){
			return temp.Days.ToString() + "日前";
		}else if(temp.Hours > 0){
			return temp.Hours.ToString() + "時間前";
		}else if(temp.Minutes > 0){
			return temp.Minutes.ToString() + "分前";
		}else if(temp.Seconds > 0){
			return temp.Seconds.ToString() + "秒前";
		}else{
			// 差が無い
			return string.Empty;
		}
	}

	// テキストの切り替え
	void SetUILabel(string _path, string _text)
	{
		Transform t = objFrame_.transform.FindChild(_path + "/Value");
		if (t)
		{
			UILabel label = t.GetComponent<UILabel>();
			if (label)
			{
				label.text = _text;
			}
		}
	}

	// ボタンの切り替え
	public void ChangeButton(CmpFriendSceneMain.Tab _tab)
	{
		foreach (CmpFriendSceneMain.Tab t in Enum.GetValues(typeof(CmpFriendSceneMain.Tab)))
		{
			Transform trans = transform.FindChild("Frame/Button/" + t.ToString());
			if (trans)
			{
				if (t != _tab)
				{
					trans.gameObject.SetActive(false);
				}
				else
				{
					trans.gameObject.SetActive(true);
				}
			}
		}
	}

	// アイコンを押したとき
	public void TapIcon()
	{
		if (tab_ == CmpFriendSceneMain.Tab.Friend)
		{
			cmpSceneMain_.CreateInfoWindow(friendData_, FriendRemove);
		}
		else
		{
			cmpSceneMain_.CreateInfoWindow(friendData_, null);
		}
	}

	// ボタンを押したとき
	public void TapButton(GameObject _obj, GameObject _obj2)
	{
		string tab = string.Empty;
		string button = string.Empty;
		if (_obj)
		{
			tab = _obj.name;
		}
		if (_obj2)
		{
			button = _obj2.name;
		}
		TapButtonAction(tab, button);
	}

	// ボタンを押したときのアクション
	public void TapButtonAction(string _tabName, string _buttonName)
	{
		bool useWindow = false;
		CmpFriendSceneMain.ConnectType type = CmpFriendSceneMain.ConnectType.Approve;
		string title = string.Empty;
		string mes = string.Empty;

		// フレンド一覧
		if (_tabName == CmpFriendSceneMain.Tab.Friend.ToString())
		{
			// 解除
			if (_buttonName == "Eliminate")
			{
				useWindow = true;
				title = "フレンド解除";
				mes = "このフレンドを解除します。\n本当によろしいですか?";
				type = CmpFriendSceneMain.ConnectType.Remove;
			}
			// 通常
			else
			{
				cmpSceneMain_.TapMessageSendButton(friendData_.userId_);
			}
		}
		// 申請通知
		else if (_tabName == CmpFriendSceneMain.Tab.Notification.ToString())
		{
			useWindow = true;
			title = "フレンド承認";
			mes = "このプレイヤーの申請を";

			// Yes
			if (_buttonName == "Yes")
			{
				mes += "承認します。\n本当によろしいですか?";
				type = CmpFriendSceneMain.ConnectType.Approve;
			}
			// No
			else
			{
				mes += "拒否します。\n本当によろしいですか?";
				type = CmpFriendSceneMain.ConnectType.Refuse;
			}
		}
		// 申請中
		else if (_tabName == CmpFriendSceneMain.Tab.Request.ToString())
		{
			useWindow = true;
			title = "フレンド申請";
			mes = "フレンド申請を取り消します。\n本当によろしいですか?";
			type = CmpFriendSceneMain.ConnectType.Cancel;
		}
		// 検索
		else if (_tabName == CmpFriendSceneMain.Tab.Search.ToString())
		{
			// Yes
			if (_buttonName == "Yes")
			{
				cmpSceneMain_.RequestSearchFriend(friendData_.userId_, friendData_);
			}
			// No
			else
			{
				Destroy(gameObject);
			}
		}

		// ウィンドウを作る
		if (useWindow)
		{
			DialogCallbackListener callback = cmpSceneMain_;
			cmpSceneMain_.SetWindow(DialogManager.CreateDialog(title, string.Empty, mes, "いいえ", "はい", true, callback, false, GameObject.Find("UI Root").transform), friendData_.userId_, type);
		}
	}

	// フレンドを解除する
	public void FriendRemove()
	{
		TapButtonAction(CmpFriendSceneMain.Tab.Friend.ToString(), "Eliminate");
	}
}
