// Stand-in for the SQLite wrapper `SqliteDatabase` (namespace SimpleSQLite, with `SqliteException`)
// and the wrapper's own result classes `DataTable` / `DataRow` (global namespace), handing on to the
// NuGet package Microsoft.Data.Sqlite.
//
// Why the wrapper's own DataTable/DataRow and not System.Data's: the callers (MasterAccess,
// LocalSaveAccess) cast each row with `(Dictionary<string, object>)_dr`, which only compiles when
// DataRow is a Dictionary<string, object>. Declared in the global namespace, these two are found
// before the `using System.Data;` of those files (C# looks in the enclosing namespaces before the
// file's using directives), so the callers get them as written.
//
// Values are given as the callers cast them: INTEGER → int (long only past int's range),
// REAL → double, TEXT → string, BLOB → byte[], NULL → null.
//
// Where the file lives: SqliteDatabase(name) opens Application.persistentDataPath/name (SQLiteManager
// checks and deletes it there). If that file is missing when a statement runs, the copy shipped in
// Application.streamingAssetsPath/name is copied there first (SQLiteManager.UpdateCheck deletes the
// persistent copy when the shipped one is newer, so that it is copied anew); with none shipped, an
// empty database is created.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using UnityEngine;

namespace SimpleSQLite
{
	public class SqliteDatabase
	{
		private readonly string name_;
		private SqliteConnection connection_;

		public SqliteDatabase(string _name)
		{
			name_ = _name;
		}

		/// <summary>
		/// Runs a query and returns its rows.
		/// </summary>
		public DataTable ExecuteQuery(string _query)
		{
			try {
				using (SqliteCommand command = Open().CreateCommand()) {
					command.CommandText = _query;
					DataTable table = new DataTable();
					using (SqliteDataReader reader = command.ExecuteReader()) {
						while (reader.Read()) {
							DataRow row = new DataRow();
							for (int i = 0; i < reader.FieldCount; i++) {
								row[reader.GetName(i)] = ToValue(reader.GetValue(i));
							}
							table.Rows.Add(row);
						}
					}
					return table;
				}
			} catch (Microsoft.Data.Sqlite.SqliteException e) {
				throw new SqliteException(e.Message, e);
			}
		}

		/// <summary>
		/// Runs a statement that returns no rows (insert, update, delete, …).
		/// </summary>
		public void ExecuteNonQuery(string _query)
		{
			try {
				using (SqliteCommand command = Open().CreateCommand()) {
					command.CommandText = _query;
					command.ExecuteNonQuery();
				}
			} catch (Microsoft.Data.Sqlite.SqliteException e) {
				throw new SqliteException(e.Message, e);
			}
		}

		/// <summary>
		/// Closes the file (the next statement opens it again).
		/// </summary>
		public void Close()
		{
			if (connection_ != null) {
				connection_.Dispose();
				connection_ = null;
			}
		}

		private SqliteConnection Open()
		{
			string path = Path.Combine(Application.persistentDataPath, name_);
			if (connection_ != null && File.Exists(path)) {
				return connection_;
			}
			Close();

			if (!File.Exists(path)) {
				string shipped = Path.Combine(Application.streamingAssetsPath, name_);
				if (File.Exists(shipped)) {
					File.Copy(shipped, path);
				}
			}

			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
			builder.DataSource = path;
			builder.Mode = SqliteOpenMode.ReadWriteCreate;
			builder.Pooling = false;
			connection_ = new SqliteConnection(builder.ToString());
			connection_.Open();
			// The SQLite the game was built with reads a double-quoted word that names no column as a string
			// (SQLiteManager.MultiInsert quotes its values so); the served build turns that off, so it is turned back on.
			int dqs;
			SQLitePCL.raw.sqlite3_db_config(connection_.Handle, SQLitePCL.raw.SQLITE_DBCONFIG_DQS_DML, 1, out dqs);
			return connection_;
		}

		private static object ToValue(object _value)
		{
			if (_value == null || _value is DBNull) {
				return null;
			}
			if (_value is long) {
				long whole = (long)_value;
				if (int.MinValue <= whole && whole <= int.MaxValue) {
					return (int)whole;
				}
			}
			return _value;
		}
	}

	/// <summary>
	/// An error reported by SQLite (bad statement, missing table, …).
	/// </summary>
	public class SqliteException : Exception
	{
		public SqliteException(string _message, Exception _inner) : base(_message, _inner)
		{
		}
	}
}

/// <summary>
/// The rows a query returned.
/// </summary>
public class DataTable
{
	private readonly List<DataRow> rows_ = new List<DataRow>();

	public List<DataRow> Rows { get { return rows_; } }
}

/// <summary>
/// One row: column name → value.
/// </summary>
public class DataRow : Dictionary<string, object>
{
}
