using Flurry.Analytics.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class NewVaccinationPage : ContentView
	{
		public NewVaccinationPage ()
		{
			InitializeComponent ();

			// Logged in the constructor, so each new instance counts one visit.
			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.NEWVACCINATION_PAGEVIEW);
		}

		/// <summary>
		/// The opened picker shows a date, so the model takes today when it has none yet.
		/// </summary>
		void OnDateFocused (object sender, FocusEventArgs e)
		{
			MessagingCenter.Send(this, Messages.NewVaccDateSet);
		}
	}
}
