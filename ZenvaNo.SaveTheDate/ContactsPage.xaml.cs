using Flurry.Analytics.Portable;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ContactsPageModel; a modal page, so a ContentPage.
	/// </summary>
	public partial class ContactsPage : ContentPage
	{
		public ContactsPage()
		{
			InitializeComponent();

			AnalyticsApi.LogPageView();
			Analytics.LogPageViewEvent(Analytics.PageViewEvents.CONTACT_PAGEVIEW);
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			((ContactsPageModel)BindingContext).SelectContactCommand.Execute(e.Item);
		}
	}
}
