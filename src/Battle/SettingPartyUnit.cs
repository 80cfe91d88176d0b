namespace Battle
{
	public class SettingPartyUnit {
		/// <summary>
		/// パーティ下のユニットパラメータ（スキルとか）
		/// </summary>
		public API.UnitData partyData_;
		/// <summary>
		/// 友情データ
		/// </summary>
		public API.FriendlyTroops friendData_;

		/// <summary>
		/// すべての情報
		/// </summary>
		public AllInOneUnitData unitData_;

		/// <summary>
		/// 実際に配置されたもの
		/// </summary>
		public CmpBattlePartyUnit cmpUnit_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SettingPartyUnit(){
			partyData_ = null;
			friendData_ = null;
		}
		/// <summary>
		/// 友情ユニットか
		/// </summary>
		public bool isFriend{
			get{
				return (friendData_ != null);
			}
		}

		/// <summary>
		/// Drops all four references so the unit and its data are no longer held here.
		/// </summary>
		public void Clear(){
			partyData_ = null;
			friendData_ = null;
			unitData_ = null;
			cmpUnit_ = null;
		}
	}
}
