// Stand-in for UnityEngine.PlayerPrefs: keys and values kept in a file (one "key<TAB>type<TAB>value" a line) under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, KeyValuePair<char, string>> values_;

		#region store
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static Dictionary<string, KeyValuePair<char, string>> Values
		{
			get
			{
				if (values_ != null) return values_;
				values_ = new Dictionary<string, KeyValuePair<char, string>>();
				var path = FilePath;
				if (File.Exists(path))
				{
					foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
					{
						var parts = line.Split('\t');
						if (parts.Length != 3 || parts[1].Length != 1) continue;
						values_[Unescape(parts[0])] = new KeyValuePair<char, string>(parts[1][0], Unescape(parts[2]));
					}
				}
				return values_;
			}
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Values)
				sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value.Key).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		static void Set(string key, char type, string value)
		{
			Values[key] = new KeyValuePair<char, string>(type, value);
			// Each Set rewrites the whole file at once in this stub, unlike Unity, which keeps
			// changes in memory until Save is called or the application quits.
			Save();
		}

		static bool Get(string key, char type, out string value)
		{
			KeyValuePair<char, string> kv;
			value = null;
			if (!Values.TryGetValue(key, out kv) || kv.Key != type) return false;
			value = kv.Value;
			return true;
		}

		internal static void Forget() { values_ = null; }
		#endregion

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }

		public static int GetInt(string key)
		{
			string v;
			return Get(key, 'i', out v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
		}
		public static float GetFloat(string key)
		{
			string v;
			return Get(key, 'f', out v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0f;
		}
		public static string GetString(string key)
		{
			string v;
			return Get(key, 's', out v) ? v : "";
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}
}
