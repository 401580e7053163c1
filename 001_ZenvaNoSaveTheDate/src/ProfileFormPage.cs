using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ProfileFormPageModel.
	/// </summary>
	public class ProfileFormPage : ContentView
	{
	}
}
