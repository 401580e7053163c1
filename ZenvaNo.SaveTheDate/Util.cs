/*
 * Helpers for page content: wrapping an HTML string in a web view source with the platform base
 * URL, opening a URI, and reading embedded text files from this assembly by name.
 */
using System;
using System.IO;
using System.Reflection;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public static class Util
	{
		public static HtmlWebViewSource ConvertToHtml(string html)
		{
			var htmlSource = new HtmlWebViewSource();

			// A null string yields an empty source with no base URL.
			if (html != null)
			{
				htmlSource.Html = html;
				htmlSource.BaseUrl = DependencyService.Get<IBaseURL>().Get();
			}

			return htmlSource;
		}

		public static void OnNavigate(Uri uri)
		{
			Device.OpenUri(uri);
		}

		public static string GetTextResource(string filename) 
		{
			var assembly = typeof(Util).GetTypeInfo().Assembly;
			// The name must match the embedded resource path exactly, e.g. "Foo" resolves to
			// ZenvaNo.SaveTheDate.TextAssets.Foo.txt.
			var resourcePath = "ZenvaNo.SaveTheDate.TextAssets." + filename + ".txt";
			// A name with no matching resource yields a null stream, and StreamReader throws on
			// it.
			var stream = assembly.GetManifestResourceStream(resourcePath);
			var text = "";
			using (var reader = new System.IO.StreamReader(stream)) {
				text = reader.ReadToEnd();
			}
			return text;
		}
	}
}
