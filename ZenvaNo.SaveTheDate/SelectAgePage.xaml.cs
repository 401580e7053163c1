/*
 * Builds the age-selection view, loading its XAML components first, then records the page's
 * display through two analytics calls.
 */
using Flurry.Analytics.Portable;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public partial class SelectAgePage : ContentView
    {
        public SelectAgePage()
        {
            InitializeComponent();
            AnalyticsApi.LogPageView();
            Analytics.LogPageViewEvent(Analytics.PageViewEvents.AGESELECTION_PAGEVIEW);
        }
    }
}
