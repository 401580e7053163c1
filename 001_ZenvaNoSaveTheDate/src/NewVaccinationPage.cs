using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to NewVaccinationPageModel.
	/// </summary>
	public class NewVaccinationPage : ContentView
	{
	}
}
