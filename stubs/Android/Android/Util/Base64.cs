// Stand-in for Android.Util.Base64 (Mono.Android): hands on to System.Convert.
using System;
using System.Text;

namespace Android.Util
{
	[Flags]
	public enum Base64Flags
	{
		/// <summary>Standard alphabet with padding, lines of 76 characters, each ending in a newline.</summary>
		Default = 0,
	}

	public static class Base64
	{
		public static string EncodeToString(byte[] input, Base64Flags flags)
		{
			var text = Convert.ToBase64String(input);
			var wrapped = new StringBuilder();
			for (var i = 0; i < text.Length; i += 76)
				wrapped.Append(text, i, Math.Min(76, text.Length - i)).Append('\n');
			return wrapped.ToString();
		}

		/// <summary>Line breaks and other white space are skipped.</summary>
		public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
	}
}
