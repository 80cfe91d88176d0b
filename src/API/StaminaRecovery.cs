/*
 * Holds the result of a stamina recovery call: the result code, the new stamina and its maximum,
 * and the stone balances.
 */
using UnityEngine;

namespace API
{
	/// <summary>
	/// A P I . user stamina recovery をした時の結果データです
	/// </summary>
	public class StaminaRecovery {
	
		public int result_;
		public int stamina_;
		public int stamina_max_;
		public int sstone_;
		public int sstone_free_;
		public int sstone_paid_;
	
		/// <summary>
		/// Reads without a null check, so _json must be non-null.
		/// </summary>
		public StaminaRecovery(JsonData _json)
		{
			result_ = _json.GetInt("result");
			stamina_ = _json.GetInt("stamina");
			stamina_max_ = _json.GetInt("stamina_max");
			sstone_ = _json.GetInt("sstone");
			sstone_free_ = _json.GetInt("sstone_free");
			sstone_paid_ = _json.GetInt("sstone_paid");
		}
	}
}
