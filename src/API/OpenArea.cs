/*
 * Holds an area id parsed from JSON or from a plain integer string such as "12"; an empty string
 * leaves the id at 0.
 */
using UnityEngine;

namespace API
{
	public class OpenArea {
		
		// エリアID
		public int id_;
		
		public OpenArea(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
			}
		}

		public OpenArea(string _saveDBStr) {			
			if(!string.IsNullOrEmpty(_saveDBStr)) {
				id_ = int.Parse(_saveDBStr);
			}
		}

	}
}
