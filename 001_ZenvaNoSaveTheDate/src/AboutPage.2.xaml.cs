using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public partial class AboutPage : ContentView
	{
		public AboutPage ()
		{
			// Builds the controls declared in the matching XAML; the view model is bound later by
			// the page factory.
			InitializeComponent ();
		}
	}
}
