using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	/// <summary>
	/// The view bound to ScheduleDetailsPageModel.
	/// </summary>
	public class ScheduleDetailsPage : ContentView
	{
	}
}
