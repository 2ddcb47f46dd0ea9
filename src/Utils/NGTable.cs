using System;
using System.Data.SQLite;

namespace Nis.Tools
{
	/// <summary>
	/// A forward-only reader over a query: the first row is current after construction, Next moves
	/// on, EOF tells when the rows are used up. Fields are read by ordinal.
	/// </summary>
	public class NGTable
	{
		private readonly SQLiteCommand command;
		private readonly SQLiteDataReader reader;

		public NGTable(SQLiteConnection con, string sql) : this(new SQLiteCommand(sql, con))
		{
		}

		public NGTable(SQLiteCommand cmd)
		{
			command = cmd;
			reader = cmd.ExecuteReader();
			Next();
		}

		public bool EOF { get; private set; }

		public void Next()
		{
			EOF = !reader.Read();
		}

		public void Close()
		{
			reader.Close();
		}

		private object Value(int column) => reader.IsDBNull(column) ? null : reader.GetValue(column);

		public int FieldAsInteger(int column) => Convert.ToInt32(Value(column) ?? 0);

		public long FieldAsInt64(int column) => Convert.ToInt64(Value(column) ?? 0L);

		public bool FieldAsBool(int column) => Convert.ToBoolean(Value(column) ?? false);

		/// <summary>The field as text; "" for NULL.</summary>
		public string FieldAsString(int column) => Convert.ToString(Value(column)) ?? "";

		/// <summary>The field as text; null for NULL.</summary>
		public string FieldNAsString(int column) => Value(column) == null ? null : Convert.ToString(Value(column));
	}
}
