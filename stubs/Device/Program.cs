// The device: starts the phone and the app, reads commands and prints the screen (see README).
namespace StandIn.Device
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			return 0;
		}
	}
}
