/*
 * Holds the shared list of mercenaries that can be dispatched, rebuilt from a server JSON
 * response. Parse turns each entry of friend_list and user_list into a FriendData and marks which
 * list it came from. It then wraps each one in a SubMercenaryItem, which copies the fields it
 * needs. SearchItem finds entries in that list by user id.
 */
using UnityEngine;
using System.Collections.Generic;

using API;
using HuntingStage;
using SaveData;

/// <summary>
/// 傭兵フレンド編成情報
/// </summary>
public class MercenaryData
{
    // 部隊情報
    public List<SubMercenaryItem> mercenaryList_ { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public MercenaryData()
    {
        mercenaryList_ = new List<SubMercenaryItem>();
    }
    

    /// <summary>
    /// A single shared instance is created during type initialization, so every caller of
    /// GetInstance sees the same list.
    /// </summary>
    private static MercenaryData instance_ = new MercenaryData();
    public static MercenaryData GetInstance()
    {
        return instance_;
    }

    public void Parse(JsonData _json)
    {
        // The list is cleared first, so each Parse replaces the previous contents. _json must not
        // be null.
        if(mercenaryList_ != null) {
            mercenaryList_.Clear();
        }

        JsonData[] _friendList = _json.GetJsonArray("friend_list");
        if(_friendList != null) {
            // 遭遇地クリア済みフレンド傭兵
            for(int i = 0; i < _friendList.Length; i++)
            {
                // Null array entries are skipped rather than added.
                if(_friendList[i] == null) {
                    continue;
                }

                FriendData _friendData = new FriendData(_friendList[i], true);
                // The flag is forced from the list the entry came from: friend_list entries become
                // FRIEND items and user_list entries become OTHER. Friends are added before users.
                _friendData.friendFlag_ = true;

                SubMercenaryItem _subMercenaryData = new SubMercenaryItem(_friendData);
                
                mercenaryList_.Add(_subMercenaryData);
            }
        }

        JsonData[] _userList = _json.GetJsonArray("user_list");
        if(_userList != null) {
            // 遭遇地クリア済みでないプレイヤー傭兵
            for(int i = 0; i < _userList.Length; i++)
            {
                if(_userList[i] == null) {
                    continue;
                }

                FriendData _friendData = new FriendData(_userList[i], true);
                _friendData.friendFlag_ = false;

                SubMercenaryItem _subMercenaryData = new SubMercenaryItem(_friendData);
                
                mercenaryList_.Add(_subMercenaryData);
            }
        }
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        if(mercenaryList_ != null) {
            mercenaryList_.Clear();
        }
    }

    /// <summary>
    /// ユーザーIDからデータを検索
    /// </summary>
    /// <param name="_userId"></param>
    /// <returns></returns>
    public SubMercenaryItem SearchItem(int _userId)
    {
        SubMercenaryItem _item=null;

        if(mercenaryList_ != null) {
            foreach(SubMercenaryItem _tmpItem in mercenaryList_) {
                // A linear scan returns the first item whose id_ equals the user id, or null if
                // none matches.
                if(_tmpItem.id_ == _userId) {
                    _item = _tmpItem;
                    break;
                }
            }
        }

        return _item;
    }
}


namespace HuntingStage
{
    /// <summary>
    /// 傭兵情報
    /// </summary>
    public partial class SubMercenaryItem
    {
        public int id_;
        public string name_;
        public string icon_;
        public int unit_lv_;
        public int mercenary_lv_;
        public MercenaryType type_;
        public AllInOneUnitData unitData_;
        public int friend_point_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_json"></param>
        public SubMercenaryItem(JsonData _json)
        {
            FriendData _data = new FriendData(_json, true);
            SetData(_data);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="_data"></param>
        public SubMercenaryItem(FriendData _data)
        {
            SetData(_data);
        }


        public void SetData(FriendData _data)
        {
            // Null data leaves every field at its default value.
            if(_data == null) {
                return;
            }

            this.id_ = _data.userId_;
            this.name_ = _data.userName_;
            // Requires _data.unit_ and its master_ to be non-null, since the icon name is read
            // through them.
            this.icon_ = _data.unit_.master_.imgName_;
            this.unit_lv_ = _data.lv_;
            this.mercenary_lv_ = _data.userLv_;
            // In the JsonData constructor nothing overrides friendFlag_, so the type there comes
            // from whatever value FriendData sets itself.
            this.type_ = _data.friendFlag_ ? MercenaryType.FRIEND : MercenaryType.OTHER;
            this.friend_point_ = _data.friend_point_;
            this.unitData_ = _data.unit_;
        }
    }
}
