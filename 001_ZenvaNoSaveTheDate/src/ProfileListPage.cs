using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ProfileListPageModel.
	/// </summary>
	public class ProfileListPage : ContentView
	{
	}
}
