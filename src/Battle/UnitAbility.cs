/*
 * Holds one unit action's master data and the attack and skill areas derived from it. SettingData
 * must run before anything else. It picks the party or enemy rifle range by unit type, builds the
 * ability range, precomputes four rotated copies of each, loads the effect prefab and copies
 * effect settings into the base-class fields. The getters then serve those areas. Party users get
 * the rifle area for their current facing, while other units get the unrotated one. Ability areas
 * can be looked up with either direction enum. Destroy drops the data and nulls every array.
 */
using UnityEngine;

namespace Battle
{
	/// <summary>
	/// ユニットのアビリティデータ
	/// </summary>
	public class UnitAbility : AbilityBase
	{
		public UnitAbility( ){

		}

		/// <summary>
		/// データ部
		/// </summary>
		public MasterUnitActionData data_{ get; private set; }

		/// <summary>
		///攻撃中のユニットの向きごとの攻撃範囲
		/// </summary>
		public int[][][] directRifleRange_{ get; private set; }
		/// <summary>
		///スキル範囲のユニットの向きごとの攻撃範囲
		/// </summary>
		public int[][][] directAbilityRange_{ get; private set; }


		public void SettingData( UnitType _type,  MasterUnitActionData _data ){
			data_ = _data;
			// Party units read rifle_range_ and all other unit types read rifle_range_enemy_, so
			// one action can reach differently for allies and enemies.
			if(_type == UnitType.eParty){
				this.rifleRange_ = GetRifleFriendRange((int)data_.rifle_range_);
			}else{
				this.rifleRange_ = GetRifleEnemyRange((int)data_.rifle_range_enemy_);
				TraceLogUtility.Log("EnemyAction data=" + _data.id_ + " , " + data_.rifle_range_enemy_);
			}


			this.abilityRange_ = GetAbilityRange((int)data_.range_);
			// These calls must come after rifleRange_ and abilityRange_ are assigned, because
			// SetDirectionRange reads them.
			this.directRifleRange_ = SetDirectionRange(rifleRange_);
			this.directAbilityRange_ = SetDirectionRange(abilityRange_);

			GameObject prefab = null;
			prefab = ResourceLoader.instance.LoadPrefab( RCATEGORY.Hunting, data_.effect_img_ );
			// A missing prefab is only logged, and null is still stored in effectPrefab_.
			if( null == prefab ){
				TraceLogUtility.ErrorLog("UnitAbility#SettingData Error! Not Found Resource. \"" +  data_.effect_img_ + "\"");
			}
			this.effectPrefab_ = prefab;
			this.effectType_ = data_.type_;

			this.addEffect_ = data_.addEffect_;
		}

		/// <summary>
		/// 向きにあわせて攻撃範囲を設定
		/// </summary>
		/// <param name="_targetRange">対象の範囲.</param>
		int[][][] SetDirectionRange(int[][] _targetRange){

			// Slot order is 0 West, 1 South, 2 East, 3 North, matching the switch in
			// GetAbilityArea.
			int[][][] temp = new int[4][][];
			temp[0] = new int[_targetRange.Length][];
			temp[1] = new int[_targetRange.Length][];
			temp[2] = new int[_targetRange.Length][];
			temp[3] = new int[_targetRange.Length][];
			// Each cell is copied into its own two-element array, because the rotation helpers
			// below are given the arrays themselves and their results are not read back. The
			// copies keep _targetRange and the other three directions apart. Only the first two
			// values of each cell are used.
			for( int i = 0; i < _targetRange.Length; ++i ){
				temp[0][i] = new int[2];
				temp[1][i] = new int[2];
				temp[2][i] = new int[2];
				temp[3][i] = new int[2];
				for(int j= 0 ; j < 4; ++j){
					temp[j][i][0] = _targetRange[i][0];
					temp[j][i][1] = _targetRange[i][1];
				}
			}
			//時計回りに90度
			ArrayExtensions.DirectionWest(temp[0]);
			ArrayExtensions.DirectionSouth(temp[1]);
			//反時計回りに90度
			ArrayExtensions.DirectionEast(temp[2]);
			ArrayExtensions.DirectionNorth(temp[3]);

			return temp;
		}

		/// <summary>
		/// These getters pass master-data values straight through, so they need SettingData to have
		/// run.
		/// </summary>
		public override float GetPower(){
			return data_.power_;
		}
		public override float GetPower2(){
			return data_.power2_;
		}
		public override UnitParam.ATTRIBUTE GetAttribute(){
			return data_.attribute_;
		}
		public override bool GetIsMagic(){
			return data_.magic_;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override void Destroy(){
			// data_ is cleared before the base Destroy runs, and the range arrays are cleared
			// after it.
			data_ = null;
			base.Destroy();

			rifleRange_ = null;
			abilityRange_ = null;
			effectPrefab_ = null;
			soundPrefab_ = null;

			// Inner arrays are nulled one by one before the outer reference is dropped.
			if(directRifleRange_ != null){
				for( int i = 0; i < directRifleRange_.Length; ++i ){
					for(int j= 0 ; j < directRifleRange_[i].Length; ++j){
						directRifleRange_[i][j] = null;
					}
					directRifleRange_[i] = null;
				}
				directRifleRange_ = null;
			}
			if(directAbilityRange_ != null){
				for( int i = 0; i < directAbilityRange_.Length; ++i ){
					for(int j= 0 ; j < directAbilityRange_[i].Length; ++j){
						directAbilityRange_[i][j] = null;
					}
					directAbilityRange_[i] = null;
				}
				directAbilityRange_ = null;
			}
		}



		public int[][] GetRifleArea(CmpBattleUnitBase _user){
			if(_user != null){
				if(_user.unitType_ == UnitType.eParty){
					int[][] rangeArea = null;
					PartyAreaDirection direction = ((CmpBattlePartyUnit)_user).GetPartyAreaDirection();
					// The rifle area is picked by the facing's integer value, so
					// PartyAreaDirection's numbering must match the West, South, East, North slot
					// order used in SetDirectionRange.
					rangeArea = directRifleRange_[(int)direction];
					return rangeArea;
				}
				// Non-party users always get the unrotated range.
				return rifleRange_;
			}
			// A null user gives null.
			return null;
		}


		/// <summary>
		/// アビリティ範囲を指定した方向のものとして受け取ります
		/// </summary>
		public int[][] GetAbilityArea(PartyAreaDirection _direction){

			// A direction outside the four cases returns null.
			int[][] target = null;
			switch(_direction){
			case PartyAreaDirection.West:target = directAbilityRange_[0];break;
			case PartyAreaDirection.South:target = directAbilityRange_[1]; break;
			case PartyAreaDirection.East:target = directAbilityRange_[2];break;
			case PartyAreaDirection.North:target = directAbilityRange_[3];break;
			}

			return target;
		}
		/// <summary>
		/// アビリティ範囲を指定した方向のものとして受け取ります
		/// </summary>
		public int[][] GetAbilityArea(UnitDirection _direction){

			PartyAreaDirection direction = ConvertPartyAreaDirection(_direction);
			return GetAbilityArea(direction);
		}
		/// <returns>The party area direction.</returns>
		/// <param name="_direction">Direction.</param>
		private PartyAreaDirection ConvertPartyAreaDirection( UnitDirection _direction ){
			// West is the fallback when a UnitDirection matches no case.
			PartyAreaDirection temp = PartyAreaDirection.West;
			switch(_direction){
			case UnitDirection.Left:temp = PartyAreaDirection.West;break;
			case UnitDirection.Up:temp = PartyAreaDirection.North; break;
			case UnitDirection.Right:temp = PartyAreaDirection.East;break;
			case UnitDirection.Down:temp = PartyAreaDirection.South;break;
			}
			return temp;
		}


	}
}
