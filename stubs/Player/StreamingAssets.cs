// Stands in for the Unity build's StreamingAssets folder: the SQLite files the build ships there
// (master.db, localsave.db, … with their tables and no rows), made from the schemas that the game's
// sources keep as src/**/StreamingAssets/<name>.sql (<name>.db is the file name the game opens).
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace Player
{
	public static class StreamingAssets
	{
		/// <summary>
		/// Points Application.streamingAssetsPath at _folder and makes there each shipped database from its schema.
		/// A database is made again only when its schema is newer than it, so its write time (which
		/// SQLiteManager.UpdateCheck compares with the one it saved) changes only when the schema does.
		/// </summary>
		public static void Prepare(string _folder, string _repoRoot)
		{
			Directory.CreateDirectory(_folder);
			// In Unity, Application.streamingAssetsPath is read-only; the Application used here
			// lets it be set.
			Application.streamingAssetsPath = _folder;

			foreach (string schema in Directory.GetFiles(Path.Combine(_repoRoot, "src"), "*.sql", SearchOption.AllDirectories))
			{
				if (Path.GetFileName(Path.GetDirectoryName(schema)) != "StreamingAssets")
				{
					continue;
				}
				string db = Path.Combine(_folder, Path.GetFileNameWithoutExtension(schema) + ".db");
				if (File.Exists(db) && File.GetLastWriteTimeUtc(schema) <= File.GetLastWriteTimeUtc(db))
				{
					continue;
				}
				Build(schema, db);
			}
		}

		/// <summary>
		/// Runs the schema into a new file, then puts it in the database's place.
		/// </summary>
		private static void Build(string _schema, string _db)
		{
			string temp = _db + ".new";
			if (File.Exists(temp))
			{
				File.Delete(temp);
			}

			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = temp;
			builder.Mode = SqliteOpenMode.ReadWriteCreate;
			builder.Pooling = false;
			using (SqliteConnection connection = new SqliteConnection(builder.ToString()))
			{
				connection.Open();
				using (SqliteCommand command = connection.CreateCommand())
				{
					command.CommandText = File.ReadAllText(_schema);
					command.ExecuteNonQuery();
				}
			}

			File.Move(temp, _db, true);
		}
	}
}
