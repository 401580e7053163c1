using Flurry.Analytics.Portable;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ScheduleDetailsPageModel: the profile, its checkpoints and the info text.
	/// </summary>
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ScheduleDetailsPage : ContentView
	{
		public ScheduleDetailsPage ()
		{
			InitializeComponent ();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.PROFILEDETAILS_PAGEVIEW);
		}

		/// <summary>
		/// A tapped row opens its checkpoint's page.
		/// </summary>
		async void OnCheckpointTapped (object sender, ItemTappedEventArgs e)
		{
			((ListView)sender).SelectedItem = null;
			await ((ScheduleDetailsPageModel)BindingContext).OpenVaccinationDetails (((AgeCheckpointListItemModel)e.Item).AgeCheckpoint);
		}
	}
}
