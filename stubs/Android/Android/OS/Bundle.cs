// Stand-in for Android.OS.Bundle (Mono.Android): a map of named values.
using System.Collections.Generic;

namespace Android.OS
{
	public partial class Bundle
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		internal void Put(string key, object value) => _values[key] = value;
		internal void PutAll(Bundle other) { foreach (var pair in other._values) _values[pair.Key] = pair.Value; }

		public void PutInt(string key, int value) => Put(key, value);
		public int GetInt(string key) => GetInt(key, 0);
		public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
		public bool ContainsKey(string key) => _values.ContainsKey(key);

		/// <summary>The values as "key=value, ..." (for the device's print of an intent).</summary>
		public override string ToString() => string.Join(", ", System.Linq.Enumerable.Select(_values, p => p.Key + "=" + p.Value));
	}
}
