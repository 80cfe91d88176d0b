/*
 * Stores a party unit's UnitAbility objects keyed by PartyAreaType. abilityCount_ is set to the
 * number of UnitActionType values, not the number of abilities added.
 */
using System;

namespace Battle
{
	/// <summary>
	/// パーティユニットのアビリティスロット
	/// </summary>
	public class UnitPartyAbilitySlot : UnitAbilitySlotBase {

		public UnitPartyAbilitySlot(){
		}
		
		public override void Initialize(){
			this.abilityCount_ = Enum.GetValues(typeof(UnitActionType)).Length;
		}
		
		public void AddAbility( PartyAreaType _area, UnitAbility _data ){
			// A second ability for the same area throws, because keys go through Dictionary.Add.
			Add( (int)_area, _data );
		}
		public bool IsAbility( PartyAreaType _area ){
			return base.IsAbility( (int)_area );
		}
		public UnitAbility GetAbility( int _index ){
			AbilityBase temp = GetAbilityBase( _index );
			if(temp != null){
				return (UnitAbility)temp;
			}
			return null;
		}
		public UnitAbility GetAbility( PartyAreaType _area ){
			return GetAbility( (int)_area );
		}
		protected override void _Destroy(){
		}
	}
}
