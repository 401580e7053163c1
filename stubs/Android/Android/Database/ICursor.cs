// Stand-in for Android.Database.ICursor (Mono.Android): rows a content query returns.
using System;
using System.Collections.Generic;

namespace Android.Database
{
	public interface ICursor
	{
		int Count { get; }
		bool MoveToNext();
		bool MoveToPosition(int position);
		int GetColumnIndex(string columnName);
		int GetInt(int columnIndex);
		long GetLong(int columnIndex);
		void Close();
	}

	/// <summary>A cursor over rows held in memory (the columns of the projection).</summary>
	internal class MemoryCursor : ICursor
	{
		readonly string[] _columns;
		readonly List<object[]> _rows;
		int _position = -1;

		public MemoryCursor(string[] columns, List<object[]> rows)
		{
			_columns = columns;
			_rows = rows;
		}

		public int Count => _rows.Count;

		/// <summary>The rows are in memory; nothing to release.</summary>
		public void Close() { }

		public bool MoveToNext() => MoveToPosition(_position + 1);

		public bool MoveToPosition(int position)
		{
			_position = Math.Max(-1, Math.Min(position, _rows.Count));
			return _position >= 0 && _position < _rows.Count;
		}

		public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

		public int GetInt(int columnIndex) => (int)GetLong(columnIndex);

		public long GetLong(int columnIndex) => Convert.ToInt64(_rows[_position][columnIndex] ?? 0L);
	}
}
