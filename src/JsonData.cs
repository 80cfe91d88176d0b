/*
 * Parses JSON text with System.Text.Json into plain nested values and keeps only the root object.
 * Objects become Dictionary<string,object>, arrays List<object>, integers long, other numbers
 * double, and text, bools and nulls stay as they are. The typed getters read that dictionary by
 * key and convert loosely through ToLong and ToText, so missing or odd values come back as 0,
 * false or null instead of throwing. A root array becomes an empty dictionary, and empty or
 * invalid text leaves the value null. CreateJson walks the same shapes, including nested JsonData
 * instances, back into a UTF-8 JSON string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// JSONデータ
/// Parse()したものは Dictionary&lt;string,object&gt; に変換される。
/// (オブジェクト:Dictionary&lt;string,object&gt; 配列:List&lt;object&gt; 整数:long 小数:double 文字列:string 真偽:bool)
/// </summary>
public class JsonData
{
	#region フィールド

	/// <summary>
	/// Root object. It is null when nothing has been parsed, after a failed parse and after
	/// Destroy, and every getter tolerates that.
	/// </summary>
	private Dictionary<string, object> jsonValue_;

	#endregion

	#region コンストラクタ

	public JsonData()
	{
		jsonValue_ = null;
	}

	public JsonData( Dictionary<string, object> _value )
	{
		jsonValue_ = _value;
	}

	#endregion

	#region プロパティ

	/// <summary>
	/// 変換後の値 (配列・null の時は要素0 / null)
	/// </summary>
	public Dictionary<string, object> JsonValue
	{
		get { return jsonValue_; }
	}

	#endregion

	#region 読み込み

	/// <summary>
	/// JSON文字列を読み込む
	/// </summary>
	public void Parse( string _json )
	{
		// Cleared first so that a failed or empty parse never leaves the previous document's
		// values readable.
		jsonValue_ = null;
		if( string.IsNullOrEmpty( _json ) ) {
			return;
		}
		try {
			// Trailing commas such as [1,2,] are accepted. The document can be disposed right
			// after conversion because ToObject copies every value out into plain .NET objects.
			using( JsonDocument doc = JsonDocument.Parse( _json, new JsonDocumentOptions { AllowTrailingCommas = true } ) ) {
				jsonValue_ = ToDictionary( ToObject( doc.RootElement ) );
			}
		}
		catch( Exception e ) {
			// Every parse error is logged and swallowed, so callers see it only as JsonValue being
			// null.
			TraceLogUtility.Log( "JsonData.Parse error : " + e.Message );
			jsonValue_ = null;
		}
	}

	/// <summary>
	/// Resources以下のテキストを読み込む
	/// </summary>
	public void ParseResource( string _path )
	{
		// A missing asset and an asset that is not a TextAsset both end up here as null.
		TextAsset text = Resources.Load( _path ) as TextAsset;
		if( text == null ) {
			TraceLogUtility.Log( "JsonData.ParseResource not found : " + _path );
			jsonValue_ = null;
			return;
		}
		Parse( text.text );
	}

	/// <summary>
	/// 中身を破棄する
	/// </summary>
	public void Destroy()
	{
		if( jsonValue_ != null ) {
			// GetJson and GetJsonArray wrap this same dictionary instance rather than a copy, so
			// Clear also empties that subtree wherever it is still referenced.
			jsonValue_.Clear();
		}
		jsonValue_ = null;
	}

	#endregion

	#region 取得

	public bool IsKey( string _key )
	{
		return jsonValue_ != null && _key != null && jsonValue_.ContainsKey( _key );
	}

	public string[] GetJsonKeys()
	{
		if( jsonValue_ == null ) {
			return new string[0];
		}
		string[] keys = new string[jsonValue_.Count];
		jsonValue_.Keys.CopyTo( keys, 0 );
		return keys;
	}

	public int GetInt( string _key )
	{
		// Missing keys, nulls and unparsable text read as 0 through ToLong, and a double such as
		// 2.9 is truncated to 2.
		return (int)ToLong( GetValue( _key ) );
	}

	public long GetLong( string _key )
	{
		return ToLong( GetValue( _key ) );
	}

	public bool GetBool( string _key )
	{
		// Accepts bools, trimmed strings and numbers. For example "TRUE" gives true, "1" gives
		// true, "false" and "yes" parse to 0 and give false, and 0.5 truncates to 0 and gives
		// false.
		object value = GetValue( _key );
		if( value is bool ) {
			return (bool)value;
		}
		if( value is string ) {
			string str = ((string)value).Trim();
			if( string.Equals( str, "true", StringComparison.OrdinalIgnoreCase ) ) {
				return true;
			}
			return ToLong( str ) != 0;
		}
		return ToLong( value ) != 0;
	}

	/// <summary>
	/// 文字列取得 (キーが無い・nullの時は null)
	/// </summary>
	public string GetString( string _key )
	{
		return ToText( GetValue( _key ) );
	}

	/// <summary>
	/// オブジェクト取得 (キーが無い時は null、値がnullの時は JsonValue==null のデータ)
	/// </summary>
	public JsonData GetJson( string _key )
	{
		if( !IsKey( _key ) ) {
			return null;
		}
		// After the IsKey check, a JSON null or scalar value gives a JsonData whose JsonValue is
		// null, and an array gives an empty one. The result shares the dictionary with this
		// object.
		return new JsonData( ToDictionary( jsonValue_[_key] ) );
	}

	/// <summary>
	/// オブジェクト配列取得 (配列でない時は null)
	/// </summary>
	public JsonData[] GetJsonArray( string _key )
	{
		// A missing key, null or non-array value returns null. Non-object elements become null
		// entries, so the indexes still line up with the JSON array.
		IList list = GetValue( _key ) as IList;
		if( list == null ) {
			return null;
		}
		JsonData[] datas = new JsonData[list.Count];
		for( int i = 0; i < list.Count; i++ ) {
			Dictionary<string, object> dic = list[i] as Dictionary<string, object>;
			datas[i] = (dic != null) ? new JsonData( dic ) : null;
		}
		return datas;
	}

	public int[] GetIntArray( string _key )
	{
		IList list = GetValue( _key ) as IList;
		if( list == null ) {
			return null;
		}
		int[] datas = new int[list.Count];
		for( int i = 0; i < list.Count; i++ ) {
			// Each element goes through ToLong, so nulls and non-numeric text become 0 rather than
			// failing.
			datas[i] = (int)ToLong( list[i] );
		}
		return datas;
	}

	public string[] GetStringArray( string _key )
	{
		IList list = GetValue( _key ) as IList;
		if( list == null ) {
			return null;
		}
		string[] datas = new string[list.Count];
		for( int i = 0; i < list.Count; i++ ) {
			// ToText keeps null elements as null and renders nested objects or arrays as JSON
			// text.
			datas[i] = ToText( list[i] );
		}
		return datas;
	}

	private object GetValue( string _key )
	{
		if( !IsKey( _key ) ) {
			return null;
		}
		return jsonValue_[_key];
	}

	#endregion

	#region 書き出し

	/// <summary>
	/// 自身をJSON文字列にする
	/// </summary>
	public string CreateJson()
	{
		return CreateJson( jsonValue_ );
	}

	/// <summary>
	/// 値をJSON文字列にする
	/// </summary>
	public static string CreateJson( object _value )
	{
		using( MemoryStream stream = new MemoryStream() ) {
			using( Utf8JsonWriter writer = new Utf8JsonWriter( stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping } ) ) {
				WriteValue( writer, _value );
			}
			// The writer is disposed, and so flushed, before the stream is read, which is why
			// ToArray sits outside the inner using.
			return Encoding.UTF8.GetString( stream.ToArray() );
		}
	}

	/// <summary>
	/// オブジェクト配列をJSON文字列にする
	/// </summary>
	public static string CrateJsonArray( JsonData[] _datas )
	{
		// Each element goes through WriteValue's JsonData case, so a null entry or one with a null
		// JsonValue is written as null.
		return CreateJson( _datas );
	}

	public override string ToString()
	{
		return CreateJson();
	}

	/// <summary>
	/// The order of checks matters. Strings are char sequences and must be caught before
	/// IEnumerable, and enums and bools before IConvertible. IDictionary must come before
	/// IEnumerable because dictionaries are also enumerable. Integral types other than ulong go
	/// through Convert.ToInt64, while char falls through to ToString and is written as a string.
	/// </summary>
	private static void WriteValue( Utf8JsonWriter _writer, object _value )
	{
		if( _value == null ) {
			_writer.WriteNullValue();
		} else if( _value is JsonData ) {
			WriteValue( _writer, ((JsonData)_value).jsonValue_ );
		} else if( _value is string ) {
			_writer.WriteStringValue( (string)_value );
		} else if( _value is bool ) {
			_writer.WriteBooleanValue( (bool)_value );
		} else if( _value is Enum ) {
			_writer.WriteNumberValue( Convert.ToInt64( _value ) );
		} else if( _value is float ) {
			_writer.WriteNumberValue( (float)_value );
		} else if( _value is double ) {
			_writer.WriteNumberValue( (double)_value );
		} else if( _value is decimal ) {
			_writer.WriteNumberValue( (decimal)_value );
		} else if( _value is ulong ) {
			_writer.WriteNumberValue( (ulong)_value );
		} else if( _value is IConvertible && !(_value is char) ) {
			_writer.WriteNumberValue( Convert.ToInt64( _value ) );
		} else if( _value is IDictionary ) {
			_writer.WriteStartObject();
			foreach( DictionaryEntry entry in (IDictionary)_value ) {
				// Keys are written with ToString, so non-string keys such as ints become property
				// names.
				_writer.WritePropertyName( entry.Key.ToString() );
				WriteValue( _writer, entry.Value );
			}
			_writer.WriteEndObject();
		} else if( _value is IEnumerable ) {
			_writer.WriteStartArray();
			foreach( object item in (IEnumerable)_value ) {
				WriteValue( _writer, item );
			}
			_writer.WriteEndArray();
		} else {
			_writer.WriteStringValue( _value.ToString() );
		}
	}

	#endregion

	#region 変換

	private static object ToObject( JsonElement _element )
	{
		switch( _element.ValueKind ) {
		case JsonValueKind.Object:
			Dictionary<string, object> dic = new Dictionary<string, object>();
			foreach( JsonProperty property in _element.EnumerateObject() ) {
				dic[property.Name] = ToObject( property.Value );
			}
			return dic;
		case JsonValueKind.Array:
			List<object> list = new List<object>();
			foreach( JsonElement item in _element.EnumerateArray() ) {
				list.Add( ToObject( item ) );
			}
			return list;
		case JsonValueKind.String:
			return _element.GetString();
		case JsonValueKind.Number:
			long l;
			// Integers that fit in a long stay long. Larger integers and numbers written with a
			// fraction or exponent become double, for example 3 gives 3L while 3.0 and 1e2 give
			// doubles.
			if( _element.TryGetInt64( out l ) ) {
				return l;
			}
			return _element.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			// JSON null and any other kind map to null.
			return null;
		}
	}

	// 配列は要素0のDictionaryになる
	private static Dictionary<string, object> ToDictionary( object _value )
	{
		if( _value is Dictionary<string, object> ) {
			return (Dictionary<string, object>)_value;
		}
		if( _value is IList ) {
			// The elements are dropped, so array contents are reachable only through GetJsonArray
			// and the other array getters on a parent key.
			return new Dictionary<string, object>();
		}
		return null;
	}

	/// <summary>
	/// Never lets an exception escape. Null or unparsable input gives 0, and bool maps to 1 or 0.
	/// Strings are tried as integers first and then as floating text, so " 42 " gives 42, "3.7"
	/// gives 3 and "abc" gives 0. Floating values truncate toward zero.
	/// </summary>
	private static long ToLong( object _value )
	{
		if( _value == null ) {
			return 0;
		}
		if( _value is bool ) {
			return (bool)_value ? 1 : 0;
		}
		if( _value is string ) {
			string str = ((string)_value).Trim();
			long l;
			if( long.TryParse( str, NumberStyles.Integer, CultureInfo.InvariantCulture, out l ) ) {
				return l;
			}
			double d;
			if( double.TryParse( str, NumberStyles.Float, CultureInfo.InvariantCulture, out d ) ) {
				return (long)d;
			}
			return 0;
		}
		if( _value is double || _value is float || _value is decimal ) {
			return (long)Convert.ToDouble( _value, CultureInfo.InvariantCulture );
		}
		if( _value is IConvertible ) {
			try {
				// Covers the integral types. A ulong above long.MaxValue, or a non-numeric
				// convertible such as DateTime, throws and is turned into 0.
				return Convert.ToInt64( _value, CultureInfo.InvariantCulture );
			}
			catch( Exception ) {
				return 0;
			}
		}
		return 0;
	}

	private static string ToText( object _value )
	{
		if( _value == null ) {
			return null;
		}
		if( _value is string ) {
			return (string)_value;
		}
		if( _value is bool ) {
			return (bool)_value ? "true" : "false";
		}
		if( _value is double ) {
			// The "R" format with the invariant culture keeps a dot as the decimal separator
			// whatever the device locale, so 0.1 gives "0.1".
			return ((double)_value).ToString( "R", CultureInfo.InvariantCulture );
		}
		if( _value is float ) {
			return ((float)_value).ToString( "R", CultureInfo.InvariantCulture );
		}
		if( _value is IConvertible ) {
			return Convert.ToString( _value, CultureInfo.InvariantCulture );
		}
		// What remains here is dictionaries and lists, which are serialized back to JSON text.
		return CreateJson( _value );
	}

	#endregion
}
