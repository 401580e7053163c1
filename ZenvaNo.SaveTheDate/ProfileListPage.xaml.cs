/*
 * Sets up the profile list view, logs its page view, and hands a tapped row's binding context,
 * which must be a ProfileListItemModel, to OpenProfileCommand.
 */
using Flurry.Analytics.Portable;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ProfileListPageModel.
	/// </summary>
	public partial class ProfileListPage : ContentView
	{
		public ProfileListPage()
		{
			InitializeComponent();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.PROFILELIST_PAGEVIEW);
		}

		void OnProfileTapped(object sender, System.EventArgs e)
		{
			((ProfileListPageModel)BindingContext).OpenProfileCommand.Execute(((View)sender).BindingContext);
		}
	}
}
