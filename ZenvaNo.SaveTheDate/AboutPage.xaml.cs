/*
 * Builds the About view from its compiled XAML and logs page views when constructed.
 */
using Flurry.Analytics.Portable;
using Xamarin.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentView
	{
		public AboutPage ()
		{
			InitializeComponent ();

			// Runs once per new instance, so showing the same instance again logs nothing more.
			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.ABOUT_PAGEVIEW);
		}
	}

}
