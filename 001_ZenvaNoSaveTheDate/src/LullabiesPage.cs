using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to LullabiesPageModel.
	/// </summary>
	public class LullabiesPage : ContentView
	{
	}
}
