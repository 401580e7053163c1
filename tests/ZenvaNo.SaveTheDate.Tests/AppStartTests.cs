// Tests of the app's start on the device stand-in: the real activities run (SplashActivity hands
// on to MainActivity), and the device's commands drive the screen as a user would.
using System;
using System.IO;
using System.Text.RegularExpressions;
using StandIn.Device;
using Xunit;

// There is one phone: tests take turns on it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class AppStartTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "app-start-" + Guid.NewGuid().ToString("N"));
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		void Start() => _screen = (_phone = Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"))).Screen();

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>Taps the element whose line on the screen contains the text.</summary>
		void Tap(string text) => Do("tap " + Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

		void AcceptDisclaimer()
		{
			Tap("button Accept");
			Do("ok");
			Do("ok");
		}

		/// <summary>Past the log-in prompt and the sign-in browser, without signing in.</summary>
		void SkipSignIn()
		{
			Do("ok");
			Do("cancel");
		}

		[Fact]
		public void FirstLaunchShowsTheDisclaimerUntilAccepted()
		{
			Start();
			Assert.StartsWith("== DisclaimerPage", _screen);
			Assert.Contains("label DISCLAIMER", _screen);
			Assert.Contains("web: Please read before use", _screen);

			Tap("button Decline");
			Assert.Contains("-- alert: Not Eligible To Use App", _screen);
			Do("ok");
			Assert.StartsWith("== DisclaimerPage", _screen);

			Tap("button Accept");
			Assert.Contains("-- alert: This app is not up to date", _screen);
			Do("ok");
			Assert.Contains("-- alert: What is new", _screen);
			Do("ok");
			Assert.StartsWith("== ChromePage", _screen);
		}

		[Fact]
		public void CancelledSignInGoesOnWithoutBackup()
		{
			Start();
			AcceptDisclaimer();
			Assert.Contains("-- alert: Attention / This app needs to make a backup and integrate with Google Drive", _screen);
			Do("ok");
			Assert.StartsWith("== SocialLoginPage", _screen);
			Assert.Contains("[device] browser opens https://accounts.google.com/o/oauth2/auth", _screen);
			Do("cancel");
			Assert.StartsWith("== ChromePage", _screen);
			Assert.DoesNotContain("-- ", _screen);
			Assert.Null(App.LoggedUser);

			Start();
			Assert.Contains("-- alert: Attention / This app needs to make a backup", _screen);
		}

		[Fact]
		public void SignedInUserIsFoundOnTheNextStart()
		{
			Start();
			AcceptDisclaimer();
			// With the drive out of reach no backup saves the account: only the sign-in stores it.
			Directory.Delete(Path.Combine(_dir, "drive"), true);
			File.WriteAllText(Path.Combine(_dir, "drive"), "");
			Do("ok");
			Do("ok");
			Assert.StartsWith("== ChromePage", _screen);
			Assert.Equal("user@device.test", App.LoggedUser.Properties["Email"]);

			File.Delete(Path.Combine(_dir, "drive"));
			Start();
			Assert.StartsWith("== ChromePage", _screen);
			Assert.DoesNotContain("-- ", _screen);
			Assert.Equal("user@device.test", App.LoggedUser.Properties["Email"]);
		}

		[Fact]
		public void HomePullDownAndTabsNavigate()
		{
			Start();
			AcceptDisclaimer();
			SkipSignIn();
			Assert.DoesNotContain("About #AboutPullDownNav", _screen);
			Tap("gesture area #ControlOverlay");
			Assert.Contains("About #AboutPullDownNav", _screen);
			Do("pan " + Regex.Match(_screen, @"\[(\d+)\] gesture area").Groups[1].Value + " -100");
			Assert.DoesNotContain("About #AboutPullDownNav", _screen);
			Do("pan " + Regex.Match(_screen, @"\[(\d+)\] gesture area").Groups[1].Value + " 100");

			Tap("Profile #ProfilesPullDownNav");
			Assert.Contains("label Profile", _screen);
			Assert.Contains("nav_tab_mid_selected.png interiornav_schedule_icon.png Profile", _screen);
			Tap("About");
			Assert.Contains("tab_nav_right_selected.png interiornav_about_icon.png About", _screen);
			Tap("Home #HomeButton");
			// The home page is kept, with its pull-down still open.
			Tap("About #AboutPullDownNav");
			Assert.Contains("label About", _screen);
			// Back on a tab's first page goes home; back on home leaves the app.
			Do("back");
			Assert.Contains("gesture area", _screen);
			Do("back");
			Assert.StartsWith("== (app closed)", _screen);
			Assert.Contains("[device] app closed", _screen);
		}

		[Fact]
		public void AboutShowsItsTextAndOpensItsLink()
		{
			Start();
			AcceptDisclaimer();
			SkipSignIn();
			Tap("gesture area");
			Tap("About #AboutPullDownNav");
			Assert.Contains("web: About this app", _screen);
			Assert.Contains("[device] analytics PAGEVIEW PAGE=ABOUT_PAGEVIEW", _screen);
			Tap("web: About this app");
			Assert.Contains("[device] browser opens https://", _screen);
		}
	}
}
