using System.Collections.Generic;

namespace tentacle.conversion
{
	/// <summary>
	/// タグと値の組を持ち、JSON文字列に変換できるデータの基底
	/// </summary>
	public class JsonBase
	{
		/// <summary>
		/// タグと値
		/// </summary>
		protected Dictionary<string, object> data_ = new Dictionary<string, object>();

		#region Data

		/// <summary>
		/// データ一覧 (JSON化する辞書)
		/// </summary>
		public Dictionary<string, object> DataList
		{
			get
			{
				// This returns the live dictionary, so a caller's changes show up in Json().
				return data_;
			}
		}

		/// <summary>
		/// 値を設定します
		/// </summary>
		/// <param name="_tag">タグ</param>
		/// <param name="_value">値</param>
		protected void SetData(string _tag, object _value)
		{
			// data_ is protected, so a subclass may have set it to null.
			if (data_ == null) {
				data_ = new Dictionary<string, object>();
			}
			// Setting an existing tag overwrites it, and the last value wins.
			data_[_tag] = _value;
		}

		/// <summary>
		/// 値を取得します (なければnull)
		/// </summary>
		/// <param name="_tag">タグ</param>
		/// <returns>値</returns>
		protected object GetData(string _tag)
		{
			object value;
			if (data_ == null || !data_.TryGetValue(_tag, out value)) {
				return null;
			}
			return value;
		}

		/// <summary>
		/// 値を全て消します
		/// </summary>
		public void Clear()
		{
			if (data_ != null) {
				data_.Clear();
			}
		}

		#endregion

		#region Json

		/// <summary>
		/// JSON文字列にします
		/// </summary>
		/// <returns>JSON文字列</returns>
		public string Json()
		{
			// A null data_ serializes as "{}".
			return MiniJSON.Json.Serialize(data_ ?? new Dictionary<string, object>());
		}

		#endregion
	}
}
