using Flurry.Analytics.Portable;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ProfileFormPageModel. Opening a date picker tells the model that its date
	/// is being chosen.
	/// </summary>
	public partial class ProfileFormPage : ContentView
	{
		public ProfileFormPage()
		{
			InitializeComponent();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.CREATEPROFILE_PAGEVIEW);
		}

		void OnDateOfBirthFocused(object sender, FocusEventArgs e)
		{
			MessagingCenter.Send(this, Messages.DateOfBirthSet);
		}

		void OnDueDateFocused(object sender, FocusEventArgs e)
		{
			MessagingCenter.Send(this, Messages.PregnancyDateSet);
		}
	}
}
