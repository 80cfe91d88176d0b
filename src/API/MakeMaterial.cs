/*
 * Holds an item id and count, built either from JSON or from a string of the form "id:num".
 */
using UnityEngine;

namespace API
{
	public class MakeMaterial {
		
		// アイテムID
		public int id_;
		
		// アイテム数
		public int num_;
		
		public MakeMaterial(JsonData _json) {
			if (_json != null) {
				id_ = _json.GetInt("id");
				num_ = _json.GetInt("num");
			}
		}

		public MakeMaterial(string _saveDBStr) {			
			if(!string.IsNullOrEmpty(_saveDBStr)) {
				var s = _saveDBStr.IndexOf(':');
				// For "105:3", s is 3, which gives id 105 and num 3. A missing colon (-1) or a
				// leading colon (0) leaves both fields at 0, and non-numeric parts make int.Parse
				// throw.
				if(0 < s) {
					id_ = int.Parse(_saveDBStr.Substring(0, s));
					num_ = int.Parse(_saveDBStr.Substring(s + 1));
				}
			}
		}		
	}
}
