// Tests of the sound tracks page on the device stand-in: the songs come from the Droid project's
// assets through SoundTrackPlayer, play on the MediaPlayer stand-in, and the sleep timer is
// SuperTimerImplementation.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using StandIn.Device;
using Xamarin.Forms;
using Xunit;

namespace ZenvaNo.SaveTheDate.Tests
{
	/// <summary>
	/// The xUnit "Phone" collection keeps these tests from running in parallel with each other or
	/// with UpgradeTests, because the sound track player and sleep timer they use are shared global
	/// DependencyService instances.
	/// </summary>
	[Collection("Phone")]
	public class SoundTrackTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new class instance for each test, so each test gets its own temporary
		/// folder for the phone's data and drive.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "sound-tracks-" + Guid.NewGuid().ToString("N"));
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			// Player and timer are one for the test run, as for an app run: the next test finds them
			// stopped, with no handlers of this test's page left on the player.
			DependencyService.Get<ISoundTrackPlayer>(DependencyFetchTarget.GlobalInstance).StopSong();
			DependencyService.Get<ISuperTimer>(DependencyFetchTarget.GlobalInstance).StopTimer();
			// A folder that cannot be deleted is left in the temp directory rather than failing
			// the test.
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// Each command returns the whole screen after it runs, and Number reads only this latest
		/// text.
		/// </summary>
		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>Taps the element whose line on the screen contains the text.</summary>
		void Tap(string text) => Do("tap " + Number(text));

		/// <summary>
		/// Finds the first screen line that has a "[n]" marker followed by the text and returns n.
		/// For the line "[7] image lullabies_controls_play.png #Play", the text "#Play" gives "7".
		/// Regex.Escape makes characters such as '.' and '#' match literally, and [^\n]* keeps the
		/// match on one line. With no match the result is an empty string, so the command becomes
		/// "tap " with no number.
		/// </summary>
		string Number(string text) => Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;

		/// <summary>
		/// dy is the vertical pan distance. The tests show 10 setting 01:00, 1000 setting 30:00,
		/// and 0 stopping the timer and the song.
		/// </summary>
		void PullTimerBar(int dy) => Do("pan " + Number("#SleepTimerBar") + " " + dy);

		/// <summary>Starts the app on a fresh phone, past the first-run notices, and opens Sound Tracks from home.</summary>
		void OpenSoundTracks()
		{
			_phone = Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			_screen = _phone.Screen();
			// Each command answers whatever dialog is on top, so the order of the three "ok"s and
			// the "cancel" must match the order of the first-run notices.
			Tap("button Accept");
			Do("ok");
			Do("ok");
			Do("ok");
			Do("cancel");
			// The gesture area opens the pull-down navigation, which holds the Sound Tracks entry.
			Tap("gesture area #ControlOverlay");
			Tap("Sound Tracks #SoundTracksPullDownNav");
		}

		[Fact]
		public void OpeningWarnsOfTheRingToneAndShowsTheFirstSong()
		{
			OpenSoundTracks();
			// The ring tone alert stays open after navigation, so every other test starts by
			// dismissing it with "ok".
			Assert.Contains("-- alert: Sound Tracks / Incoming calls could wake your child.", _screen);
			Assert.Contains("[device] analytics PAGEVIEW PAGE=SOUNDTRACK_PAGEVIEW", _screen);
			Do("ok");
			Assert.Contains("image lullaby_bg_1.png\nimage lullabies_clock.png", _screen);
			Assert.Contains("label brahms lullaby", _screen);
			Assert.Contains("image lullabies_controls_play.png", _screen);
			// Lines starting with "-- " mark alerts, so this checks that none remain open.
			Assert.DoesNotContain("-- ", _screen);
		}

		[Fact]
		public void PlayPausesAndResumes()
		{
			OpenSoundTracks();
			Do("ok");
			Tap("#Play");
			Assert.Contains("[device] media start brahms_lullaby.mp3", _screen);
			Assert.Contains("image lullabies_pause_light.png", _screen);
			Assert.Contains("notification 1: Now playing — brahms lullaby", _screen);
			Do("wait 1.2");
			// After about one second of play the clock image gives way to a countdown label.
			Assert.Contains("label 04:59", _screen);
			Assert.DoesNotContain("lullabies_clock.png", _screen);

			Tap("#Play");
			Assert.Contains("[device] media pause brahms_lullaby.mp3", _screen);
			Assert.Contains("image lullabies_controls_play.png", _screen);
			Assert.DoesNotContain("notification 1", _screen);
			Do("wait 1.2");
			// The countdown does not move while the song is paused.
			Assert.Contains("label 04:59", _screen);

			Tap("#Play");
			Assert.Contains("[device] media start brahms_lullaby.mp3", _screen);
			Assert.Contains("notification 1: Now playing — brahms lullaby", _screen);
			Do("wait 1.2");
			Assert.Contains("label 04:58", _screen);
		}

		[Fact]
		public void NextAndBackWrapAndChangeTheBackground()
		{
			OpenSoundTracks();
			Do("ok");
			// Back from the first song wraps to the sixth. No media line appears because changing
			// songs does not start playback when nothing is playing.
			Tap("#Back");
			Assert.Contains("image lullaby_bg_6.png", _screen);
			Assert.Contains("label wave white noise", _screen);
			Assert.DoesNotContain("[device] media", _screen);
			Tap("#Next");
			Assert.Contains("image lullaby_bg_1.png", _screen);
			Assert.Contains("label brahms lullaby", _screen);

			Tap("#Play");
			Tap("#Next");
			Assert.Contains("image lullaby_bg_2.png", _screen);
			Assert.Contains("label fan white noise", _screen);
			// While a song is playing, Next stops the old file before it starts the new one.
			Assert.Contains("[device] media stop brahms_lullaby.mp3\n[device] media start fan_white_noise.mp3", _screen);
			Tap("#Back");
			Assert.Contains("[device] media stop fan_white_noise.mp3\n[device] media start brahms_lullaby.mp3", _screen);
		}

		[Fact]
		public void ChosenSongPlaysAndTheListCloses()
		{
			OpenSoundTracks();
			Do("ok");
			Tap("arrow_up.png");
			Assert.Contains("label SELECT SOUND TRACK", _screen);
			Assert.Contains("tap: arrow_down.png", _screen);
			// The trailing "\n" checks that the row text ends at that title.
			Assert.Contains("row: FAN WHITE NOISE\n", _screen);

			Tap("row: MOON LULLABY");
			// Choosing a row closes the list and starts that song at once.
			Assert.DoesNotContain("row:", _screen);
			Assert.Contains("image lullaby_bg_3.png", _screen);
			Assert.Contains("label moon lullaby", _screen);
			Assert.Contains("tap: arrow_up.png", _screen);
			Assert.Contains("[device] media start moon_lullaby.mp3", _screen);
			Assert.Contains("image lullabies_pause_light.png", _screen);
		}

		[Fact]
		public void EndedTrackGivesWayToTheNextOfItsKind()
		{
			OpenSoundTracks();
			Do("ok");
			Tap("#Play");
			// "end" makes the player report the end of the track. The next song of the same kind
			// follows, so brahms goes to moon and skips the fan white noise that Next would pick.
			Do("end");
			Assert.Contains("label moon lullaby", _screen);
			Assert.Contains("[device] media ended brahms_lullaby.mp3\n[device] media start moon_lullaby.mp3", _screen);
			Do("end");
			// Two more ends return to brahms, so the lullabies form a cycle of three.
			Do("end");
			Assert.Contains("label brahms lullaby", _screen);
			Assert.Contains("[device] media start brahms_lullaby.mp3", _screen);

			// Paused, moved on and played afresh: the track's end still moves one song on.
			Tap("#Play");
			Tap("#Next");
			Tap("#Play");
			Do("end");
			Assert.Contains("label rain white noise", _screen);
			Assert.Contains("image lullaby_bg_4.png", _screen);
			Assert.Contains("[device] media ended fan_white_noise.mp3\n[device] media start rain_white_noise.mp3", _screen);
			Assert.Contains("notification 1: Now playing — rain white noise", _screen);
		}

		[Fact]
		public void PulledTimerBarSetsTheSleepTimer()
		{
			OpenSoundTracks();
			Do("ok");
			// Pulled while nothing plays, the timer starts the song.
			PullTimerBar(10);
			Assert.Contains("label 01:00", _screen);
			Assert.Contains("[device] media start brahms_lullaby.mp3", _screen);
			Do("wait 1.2");
			Assert.Contains("label 00:59", _screen);
			PullTimerBar(1000);
			Assert.Contains("label 30:00", _screen);
			// Resetting a running timer does not restart the song.
			Assert.DoesNotContain("[device] media", _screen);

			PullTimerBar(0);
			Assert.Contains("[device] media stop brahms_lullaby.mp3", _screen);
			Assert.Contains("image lullabies_clock.png", _screen);
			Assert.Contains("image lullabies_controls_play.png", _screen);
			Assert.DoesNotContain("notification 1", _screen);
			Do("wait 1.2");
			// No label starting with "0" means the countdown is gone after the stop.
			Assert.DoesNotContain("label 0", _screen);
		}

		[Fact]
		public void CountdownFiresOnceAndTicksEachSecond()
		{
			// The app is started only so that the global timer instance is registered. The phone
			// itself is not used.
			Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			int finished = 0, ticks = 0;
			var timer = DependencyService.Get<ISuperTimer>(DependencyFetchTarget.GlobalInstance);
			// The timer is set for 1000 ms. The first handler counts finishes and the second
			// counts ticks, and Interlocked keeps both counts correct if the timer calls them from
			// another thread.
			timer.InitTimer(1000, (s, e) => Interlocked.Increment(ref finished), (s, e) => Interlocked.Increment(ref ticks));
			timer.StartTimer();
			Assert.Equal(1000, timer.RemainingTime);
			Thread.Sleep(2600);
			Assert.Equal(1, finished);
			Assert.True(ticks >= 2);
			// Ticks continue after the finish fires and keep taking 1000 ms off RemainingTime. For
			// example, two ticks leave it at 1000 - 2 × 1000 = -1000.
			Assert.Equal(1000 - ticks * 1000, timer.RemainingTime);
		}
	}
}
