// Stand-in for MiniJSON (namespace MiniJSON, class Json), handing on to System.Text.Json.
// As the callers expect (IAPManager, InAppPurchaseSingleton, MasterAccess): Deserialize gives
// objects as Dictionary<string, object>, arrays as List<object>, whole numbers as long, other
// numbers as double, strings, bools and null, and null for text that is not JSON; Serialize writes
// dictionaries, lists, strings, numbers, bools and null (anything else as its ToString() text).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string _json)
		{
			if (_json == null) {
				return null;
			}
			try {
				using (JsonDocument document = JsonDocument.Parse(_json)) {
					return ToObject(document.RootElement);
				}
			} catch (JsonException) {
				return null;
			}
		}

		public static string Serialize(object _obj)
		{
			JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (MemoryStream stream = new MemoryStream()) {
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) {
					Write(writer, _obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement _element)
		{
			switch (_element.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty property in _element.EnumerateObject()) {
					dict[property.Name] = ToObject(property.Value);
				}
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in _element.EnumerateArray()) {
					list.Add(ToObject(item));
				}
				return list;
			case JsonValueKind.String:
				return _element.GetString();
			case JsonValueKind.Number:
				long whole;
				if (_element.TryGetInt64(out whole)) {
					return whole;
				}
				return _element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static void Write(Utf8JsonWriter _writer, object _value)
		{
			if (_value == null) {
				_writer.WriteNullValue();
			} else if (_value is string) {
				_writer.WriteStringValue((string)_value);
			} else if (_value is bool) {
				_writer.WriteBooleanValue((bool)_value);
			} else if (_value is char) {
				_writer.WriteStringValue(_value.ToString());
			} else if (_value is IDictionary) {
				_writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)_value) {
					_writer.WritePropertyName(entry.Key.ToString());
					Write(_writer, entry.Value);
				}
				_writer.WriteEndObject();
			} else if (_value is IEnumerable) {
				_writer.WriteStartArray();
				foreach (object item in (IEnumerable)_value) {
					Write(_writer, item);
				}
				_writer.WriteEndArray();
			} else if (_value is float || _value is double || _value is decimal) {
				_writer.WriteNumberValue(Convert.ToDouble(_value));
			} else if (_value is ulong) {
				_writer.WriteNumberValue((ulong)_value);
			} else if (_value is sbyte || _value is byte || _value is short || _value is ushort
				|| _value is int || _value is uint || _value is long) {
				_writer.WriteNumberValue(Convert.ToInt64(_value));
			} else {
				_writer.WriteStringValue(_value.ToString());
			}
		}
	}
}
