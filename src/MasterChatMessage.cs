/*
 * Caches chat message master rows from the local master table in a static dictionary keyed by id,
 * built once by Load and rebuilt by ReLoad. Rows store one combined message number, which the
 * ContentValues constructor splits into type_ and number_. GetMessageNumber recombines the two,
 * and ToJsonText writes the fields back out as JSON members.
 */
using System.Collections.Generic;
using System.Text;


/// ====================================================================================================
/// <summary>
/// 画面の情報保存用クラス
/// </summary>
public class MasterChatMessageData
{
	//===========================================================================
	//  メンバ変数
	//===========================================================================
	#region メンバ変数

	/// <summary>
	/// チャットメッセージ情報
	/// </summary>
	public int id_;
	public int type_;
	public int number_;
	public string body_;

	private static Dictionary<int, MasterChatMessageData> master_;

	/// <summary>
	/// The enum names double as the column names looked up in ContentValues.
	/// </summary>
	public enum MasterParam
	{
		id,
		num,
		msg_text,
	}

	#endregion
	
	//===========================================================================
	//
	//	メソッド
	//
	//===========================================================================
	#region メソッド
	/// <summary>
	/// パラメータ無しだとデータは存在しない場合があります
	/// </summary>
	private MasterChatMessageData()
	{
	}
	
	public MasterChatMessageData(JsonData _json)
	{
		// A null argument leaves all fields at their defaults.
		if(_json!=null)
		{
			id_ = _json.GetInt("id");
			type_ = _json.GetInt("type");
			number_ = _json.GetInt("number");
			body_ = _json.GetString("body");
		}
	}
	
	public MasterChatMessageData(ContentValues _values)
	{
		if(_values != null)
		{
			if(_values.Values.ContainsKey("id"))
			{
				// Stored values are cast straight to int or string, so a column holding another
				// type throws InvalidCastException.
				id_ = (int)_values.Values["id"];
			}
			if(_values.Values.ContainsKey(MasterParam.num.ToString()))
			{
				int val = (int)_values.Values[MasterParam.num.ToString()];
				// num packs both parts, so 2015 gives type_ 2 and number_ 15.
				type_ = val / 1000;
				number_ = val % 1000;
			}
			if(_values.Values.ContainsKey(MasterParam.msg_text.ToString()))
			{
				body_ = (string)_values.Values[MasterParam.msg_text.ToString()];
			}
		}
	}
	
	public static Dictionary<int, MasterChatMessageData> Load()
	{
		if(master_ == null)
		{
			master_ = new Dictionary<int, MasterChatMessageData>();

			List<ContentValues> rows = MasterAccess.SelectTableAll(MasterAccess.TABLE_NAME_chat_message);
			foreach(ContentValues row in rows)
			{
				MasterChatMessageData newdata = new MasterChatMessageData(row);
				// The indexer lets a later row with the same id replace an earlier one.
				master_[newdata.id_]  = newdata;
			}

		}
		return master_;
	}

	public static Dictionary<int, MasterChatMessageData> ReLoad()
	{
		if(master_ != null)
		{
			// Clear empties the dictionary object itself, so a caller still holding an earlier
			// Load result sees it emptied.
			master_.Clear();
		}
		master_ = null;
		return Load();
	}
	
	public int GetMessageNumber()
	{
		// Inverse of the split in the ContentValues constructor: type 2 and number 15 give 2015.
		// This holds only while number_ is from 0 to 999.
		return type_ * 1000 + number_;
	}

	public string ToJsonText()
	{
		// Produces members without enclosing braces, for example
		// "id":1,"type":2,"number":15,"body":"...". body_ is inserted as is.
		string result = string.Empty;
		result += "\"id\":" + id_+ ",";
		result += "\"type\":" + type_ + ",";
		result += "\"number\":" + number_ + ",";
		result += "\"body\":\"" + body_ + "\"";
		return result;
	}
	#endregion
}
