/*
 * Stores an enemy's UnitAbility objects under keys 0, 1, 2 and so on, in the order they are added.
 * Initialize must reset the count first.
 */
namespace Battle
{
	/// <summary>
	/// 敵ユニットのアビリティスロット
	/// </summary>
	public class UnitEnemyAbilitySlot : UnitAbilitySlotBase {
		public UnitEnemyAbilitySlot(){
			
		}
		public override void Initialize(){
			this.abilityCount_ = 0;
		}
		
		public void AddAbility( UnitAbility _data ){
			// The current count is the next key; for example, the third ability gets key 2.
			Add( this.abilityCount_, _data );
			this.abilityCount_++;
		}
		public UnitAbility GetAbility( int _index ){
			AbilityBase temp = GetAbilityBase( _index );
			if(temp != null){
				return (UnitAbility)temp;
			}
			return null;
		}
		protected override void _Destroy(){
		}
	}
}
