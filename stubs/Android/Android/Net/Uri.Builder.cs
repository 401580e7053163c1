// Stand-in for Android.Net.Uri.Builder (Mono.Android): builds a content Uri path by path.
namespace Android.Net
{
	public partial class Uri
	{
		public Builder BuildUpon() => new Builder(ToString());

		public sealed class Builder
		{
			string _text;
			internal Builder(string text) { _text = text; }

			public Builder AppendPath(string newSegment)
			{
				_text = _text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(newSegment);
				return this;
			}

			public Uri Build() => Parse(_text);
		}
	}
}
