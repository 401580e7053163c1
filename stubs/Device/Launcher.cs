// The device's launch helper (the exe and the tests use it): a fresh phone with its storage and
// drive folders, the app's launcher activity started on it, and commands run against the screen.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace StandIn.Device
{
	public static class Launcher
	{
		/// <summary>Starts the phone and the app; HOME points at the storage folder, as the phone's personal folder.</summary>
		public static Handset Start(string dataDir, string driveDir, int? extra = null)
		{
			Environment.SetEnvironmentVariable("HOME", Path.GetFullPath(dataDir));
			// .NET on Linux takes the personal folder from the XDG documents folder, not HOME itself.
			Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.GetFullPath(dataDir));
			Phone.Reset(dataDir, driveDir);
			var handset = new Handset();
			Phone.Ui.Invoke(() =>
			{
				Activities.Reset();
				Activities.Launch(Assembly.Load("ZenvaNo.SaveTheDate.Droid"), extra);
			});
			Phone.Ui.WaitIdle();
			return handset;
		}
	}

	/// <summary>The phone in the hand: takes the device's commands and shows its screen.</summary>
	public class Handset
	{
		readonly Screen _screen = new Screen();

		internal Handset()
		{
			Phone.Ui.Error += e =>
			{
				Phone.Event("app error: " + e.GetType().Name + ": " + e.Message);
				Console.Error.WriteLine(e);
			};
		}

		/// <summary>The screen as printed: page, elements, pending request, device events since the last print.</summary>
		public string Screen()
		{
			string text = null;
			Phone.Ui.Invoke(() => text = _screen.Print());
			return text + string.Concat(Phone.TakeEvents().Select(e => "[device] " + e + "\n"));
		}

		/// <summary>Runs one command, lets the UI settle and returns the screen.</summary>
		public string Command(string line)
		{
			var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return Screen();
			var arg = parts.Length > 1 ? parts[1] : null;
			var rest = parts.Length > 2 ? parts[2] : null;
			try
			{
				switch (parts[0])
				{
					case "tap": OnUi(() => _screen.Tap(Number(arg))); break;
					case "type": OnUi(() => _screen.Type(Number(arg), rest ?? "")); break;
					case "date": OnUi(() => _screen.Date(Number(arg), DateTime.Parse(rest))); break;
					case "pan": OnUi(() => _screen.Pan(Number(arg), double.Parse(rest))); break;
					case "ok":
					case "cancel":
						var kind = Phone.Pending?.Kind;
						if (kind != "alert" && kind != "browser" && !(kind == "photo" && parts[0] == "cancel")) Phone.Event("nothing to answer");
						else Phone.Answer(kind, parts[0]);
						break;
					case "pick": Answer(arg.Contains(":") ? "time" : "date", arg); break;
					case "photo": Answer("photo", Path.GetFullPath(line.Trim().Substring(6))); break;
					case "back": OnUi(() => { if (Activities.Top == null) Phone.Event("app is closed"); else Activities.Top.OnBackPressed(); }); break;
					case "end": OnUi(() => { if (!Android.Media.MediaPlayer.EndPlayingTrack()) Phone.Event("no track playing"); }); break;
					case "alarms":
						lock (Phone.Alarms)
							for (var i = 0; i < Phone.Alarms.Count; i++) Phone.Event("alarm " + (i + 1) + ": " + Phone.Alarms[i].Text);
						if (Phone.Alarms.Count == 0) Phone.Event("no alarms");
						break;
					case "fire": OnUi(() => Phone.Alarms[Number(arg) - 1].Act()); break;
					case "open": OnUi(() => Phone.Notifications[Number(arg) - 1].Act()); break;
					case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg))); break;
					case "screen": break;
					default: Phone.Event("unknown command: " + line); break;
				}
			}
			catch (Exception e)
			{
				var inner = e is AggregateException a ? a.InnerException : e;
				Phone.Event("command failed: " + inner.GetType().Name + ": " + inner.Message);
			}
			Phone.Ui.WaitIdle();
			return Screen();
		}

		static int Number(string text) => int.Parse(text);

		static void OnUi(Action action) => Phone.Ui.Invoke(action);

		static void Answer(string kind, string value)
		{
			if (!Phone.Answer(kind, value)) Phone.Event("no " + kind + " request open");
		}
	}
}
