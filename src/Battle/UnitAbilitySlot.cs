/*
 * Base for ability containers that hold AbilityBase objects in a dictionary keyed by integer slot.
 * Subclasses choose the keys and set abilityCount_ in Initialize, then store abilities through
 * Add. Lookups give false or null for unknown keys and after Destroy. Destroy runs the subclass
 * hook, destroys each stored ability and drops the dictionary.
 */
using System.Collections.Generic;

namespace Battle
{
	/// <summary>
	/// ユニットアビリティスロット基底
	/// </summary>
	public abstract class UnitAbilitySlotBase {



		public UnitAbilitySlotBase( ){
			dataDic_ = new Dictionary<int, AbilityBase>();
		}

		/// <summary>
		/// アビリティ総数
		/// </summary>
		public int abilityCount_{ get; protected set; }

		/// <summary>
		/// アビリティ配列
		/// </summary>
		protected Dictionary<int, AbilityBase> dataDic_;

		/// <summary>
		/// 初期化
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// アビリティデータ追加
		/// </summary>
		protected void Add( int _index, AbilityBase _data ){
			// Dictionary.Add throws if the key is already used.
			dataDic_.Add(_index, _data);
		}

		/// <summary>
		/// 指定したアビリティが使えるか
		/// </summary>
		public bool IsAbility( int _index ){
			bool isAbility = false;
			// The dictionary is null after Destroy, so the answer is then false.
			if(dataDic_ != null){
				isAbility = dataDic_.ContainsKey(_index);
			}
			return isAbility;
		}

		/// <summary>
		/// アビリティデータ取得
		/// </summary>
		public AbilityBase GetAbilityBase( int _index ){
			if( dataDic_ != null && dataDic_.ContainsKey(_index) ){
				return dataDic_[_index];
			}
			return null;
		}

		protected abstract void _Destroy();
		
		/// <summary>
		/// 破棄
		/// </summary>
		public void Destroy(){

			// The subclass hook runs while the abilities are still stored.
			_Destroy();

			if(dataDic_!= null){
				foreach(KeyValuePair<int,AbilityBase> pair in dataDic_){
					AbilityBase o = pair.Value;
					if(o == null){
						continue;
					}
					o.Destroy();
				}
				dataDic_.Clear();
			}
			dataDic_ = null;
		}
	}
}
