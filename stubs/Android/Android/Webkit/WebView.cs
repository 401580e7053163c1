// Stand-in for Android.Webkit.WebView and WebViewClient (Mono.Android): the web view keeps the page
// it loads (the device shows it as text) and its client, which hears when a page is finished and
// when a link is tapped.
using System.Text.RegularExpressions;

namespace Android.Webkit
{
	public partial class WebView : Android.Views.View
	{
		public WebView(Android.Content.Context context) : base(context) { }

		/// <summary>The client set last (a plain one at first).</summary>
		public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

		public string Url { get; private set; }

		/// <summary>The HTML of the page shown, when it was given as data.</summary>
		public string Html { get; private set; }

		/// <summary>Height of the loaded page in pixels; 0 until a page has loaded.</summary>
		public int ContentHeight { get; private set; }

		public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

		public void LoadUrl(string url)
		{
			if (url == null) return;
			Url = url;
			Html = null;
			Loaded();
		}

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
		{
			Url = baseUrl ?? "about:blank";
			Html = data;
			Loaded();
		}

		/// <summary>The page's text without its tags.</summary>
		public string Text => Html == null ? Url ?? "" : System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<[^>]*>", " "), @"\s+", " ").Trim());

		/// <summary>The first link on the page, or null.</summary>
		public string FirstLink => Html == null ? null : Regex.Match(Html, "href\\s*=\\s*[\"']([^\"']+)[\"']").Groups[1].Value is var link && link.Length > 0 ? link : null;

		/// <summary>Taps a link on the page: the client may take it over, else the web view loads it.</summary>
		public void TapLink(string url)
		{
			if (!WebViewClient.ShouldOverrideUrlLoading(this, url))
				LoadUrl(url);
		}

		void Loaded()
		{
			ContentHeight = Text.Length / 40 * 60 + 60;
			var url = Url;
			StandIn.Phone.Ui.Post(() => WebViewClient.OnPageFinished(this, url));
		}
	}

	public partial class WebViewClient
	{
		public virtual void OnPageFinished(WebView view, string url) { }
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
	}
}
