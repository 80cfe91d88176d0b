/*
 * Stores player PlayerAbility objects under keys that count up from zero in insertion order.
 * Initialize resets the count.
 */
namespace Battle
{
	/// <summary>
	/// プレイヤーのアビリティスロット
	/// </summary>
	public class UnitPlayerAbilitySlot : UnitAbilitySlotBase {
		public UnitPlayerAbilitySlot(){
			
		}
		public override void Initialize(){
			this.abilityCount_ = 0;
		}
		
		public void AddAbility( PlayerAbility _data ){
			// The current count becomes the key, then it increments.
			Add( this.abilityCount_, _data );
			this.abilityCount_++;
		}
		public PlayerAbility GetAbility( int _index ){
			AbilityBase temp = GetAbilityBase( _index );
			if(temp != null){
				return (PlayerAbility)temp;
			}
			return null;
		}
		protected override void _Destroy(){
		}
	}
}
