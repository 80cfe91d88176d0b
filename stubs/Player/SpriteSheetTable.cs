// Stand-in for the import settings of the Unity project's sprite sheets: for each multi-sprite texture the code loads
// whole (Resources.LoadAll<Sprite>, an asset bundle's multiple sprite through AssetManager) and then looks up by name,
// the names of the sprites cut out of it. The art itself is blank: these are the names only.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Player
{
	public static partial class SpriteSheetTable
	{
		static readonly Dictionary<string, string[]> sheets_ = Registered();

		/// <summary>Each area's file adds its sheets in a static method named SpriteSheets… taking this table (Resources path → sprite names).</summary>
		static Dictionary<string, string[]> Registered()
		{
			Dictionary<string, string[]> table = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
			foreach (MethodInfo method in typeof(SpriteSheetTable).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				if (method.Name.StartsWith("SpriteSheets") && method.GetParameters().Length == 1 && method.GetParameters()[0].ParameterType == typeof(Dictionary<string, string[]>))
				{
					method.Invoke(null, new object[] { table });
				}
			}
			return table;
		}

		/// <summary>The names of the sprites of the sheet at a Resources path, or null where the table has none.</summary>
		public static string[] Get(string _path)
		{
			string[] names;
			return sheets_.TryGetValue(_path, out names) ? names : null;
		}
	}
}
