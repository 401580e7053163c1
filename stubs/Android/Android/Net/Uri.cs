// Stand-in for Android.Net.Uri (Mono.Android): a parsed URI string.
namespace Android.Net
{
	public partial class Uri
	{
		readonly string _text;
		protected Uri(string text) { _text = text; }
		public static Uri Parse(string text) => new Uri(text);
		/// <summary>Percent-encodes all but letters, digits and -_.~.</summary>
		public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);
		public string Scheme { get { var i = _text.IndexOf(':'); return i < 0 ? null : _text.Substring(0, i); } }
		public string LastPathSegment { get { var t = _text.TrimEnd('/'); var i = t.LastIndexOf('/'); return i < 0 ? t : t.Substring(i + 1); } }
		public override string ToString() => _text;
	}
}
