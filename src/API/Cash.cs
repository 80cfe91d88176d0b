/*
 * Holds one unit's party id, position and hp, and converts it to and from a key-value form.
 * CreateContent writes the keys "id", "position" and "hp", and Parse reads the same three keys
 * back.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API {
	public class CashUnit {
		public int partyId_;
		public int position_;
		public int hp_;

		public CashUnit() {
			partyId_ = 0;
			position_ = 0;
			hp_ = 0;
		}
		public CashUnit(AllInOneUnitData _unit,int _position,int _hp) {
			// A null unit leaves partyId_ at 0, while position and hp are still set from the
			// arguments.
			if( _unit != null ) {
				partyId_ = _unit.partyId_;
			}
			position_ = _position;
			hp_ = _hp;
		}
		public Dictionary<string, object> CreateContent() {
			Dictionary<string, object> content = new Dictionary<string, object>();
			content.Add( "id", partyId_ );
			content.Add( "position", position_ );
			content.Add( "hp", hp_ );
			return content;
		}
		public static CashUnit Parse(JsonData _json) {
			if( _json == null ) return null;
			return new CashUnit () {
				partyId_ = _json.GetInt("id"),
				position_ = _json.GetInt("position"),
				hp_ = _json.GetInt("hp")
			};
		}
	}
}
