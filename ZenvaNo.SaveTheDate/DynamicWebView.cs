/*
 * Subclasses WebView with no added members, giving a distinct WebView type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	public class DynamicWebView : WebView
	{
		
	}
}
