using Flurry.Analytics.Portable;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The page of one checkpoint of a profile; its controls are built in code by InitializeComponent.
	/// </summary>
	public partial class AgeCheckpointPage
	{
		private DynamicWebView VaccineWebView;
		private ImageButton CallDoctorButton;
		private ImageButton DoctorApptButton;
		private ImageButton VaccCompleteButton;
		private Xamarin.Forms.Image ReminderLabel;

		public AgeCheckpointPage()
		{
			InitializeComponent();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.VACCINATION_PAGEVIEW);
		}
	}
}
