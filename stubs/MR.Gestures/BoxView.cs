// Stand-in for MR.Gestures: a BoxView that raises gesture events the device sends.
namespace MR.Gestures
{
	public class BoxView : Xamarin.Forms.BoxView
	{
	}
}
