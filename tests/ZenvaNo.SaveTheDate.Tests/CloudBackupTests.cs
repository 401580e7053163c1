// Tests of the cloud backup: phones started on the device stand-in share one drive folder; the
// start (ChromePage.OnAppearing) and every SQLiteDatabase.Save hand on to CloudService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using StandIn;
using StandIn.Device;
using Xamarin.Auth;
using Xunit;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Tests
{
	/// <summary>
	/// Joins the same xUnit collection as the other device tests, so they never run at once against
	/// the single static Phone they all drive.
	/// </summary>
	[Collection("Phone")]
	public class CloudBackupTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own temp folder, which
		/// Dispose deletes; an IOException on delete is ignored.
		/// </summary>
		readonly string _dir = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Every phone a test starts shares this folder as its drive, so a second phone sees what
		/// the first uploaded.
		/// </summary>
		string Drive => Path.Combine(_dir, "drive");
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		void Do(string command) => _screen = _phone.Command(command);

		void Tap(string text) => Do("tap " + Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

		/// <summary>A phone with its own storage on the shared drive, past the disclaimer and signed in.</summary>
		void SignedInPhone(string name)
		{
			// Each name gets its own storage folder under the test folder, so "b" and "c" start as
			// new phones with empty databases.
			_phone = Launcher.Start(Path.Combine(_dir, name), Drive);
			_screen = _phone.Screen();
			// Accept and two "ok"s get past the disclaimer and its two alerts; the third "ok"
			// accepts the backup prompt; the fourth answers the open browser request, which signs
			// the user in.
			Tap("button Accept");
			Do("ok");
			Do("ok");
			Do("ok");
			Do("ok");
			Assert.StartsWith("== ChromePage", _screen);
		}

		static void Save(Profile profile)
		{
			// Runs the save on the UI thread, as a page would. WaitIdle then returns only when the
			// UI queue is empty, no Outside request is running and 300 ms have passed with no
			// work, so the upload the save starts has finished.
			Phone.Ui.Invoke(() => new SQLiteDatabase().Save(profile).Wait());
			Phone.Ui.WaitIdle();
		}

		static List<Profile> Profiles() => new SQLiteDatabase().GetAll().Result.ToList();

		/// <summary>
		/// Single throws unless exactly one account is stored for the app.
		/// </summary>
		static Account Stored() => AccountStore.Create(null, App.appName).FindAccountsForService(App.appName).Single();

		/// <summary>
		/// Reads only the .json files in the drive folder, the metadata of each folder or file; a
		/// file's content is read by its id instead.
		/// </summary>
		List<JObject> DriveFiles() => Directory.GetFiles(Drive, "*.json").Select(p => JObject.Parse(File.ReadAllText(p))).ToList();

		static Profile Amy()
		{
			var amy = new Profile { Name = "Amy", AgeGroup = AgeGroup.Child, DateOfBirth = new DateTime(2024, 1, 1) };
			// Fills in the Child schedule so the profile has checkpoints and index 0 exists.
			amy.AgeCheckpoints.AddRange(new ScheduleDownloader().Download(AgeGroup.Child).Result);
			amy.Vaccinations.Add(new Vaccination { VaccinationName = "Travel", VaccinationDate = new DateTime(2024, 5, 1) });
			return amy;
		}

		[Fact]
		public async Task ProfileChangesUploadTheEncryptedBackup()
		{
			SignedInPhone("a");
			var amy = Amy();
			Save(amy);

			var folder = DriveFiles().Single(f => (string)f["title"] == App.folderName);
			var backup = DriveFiles().Single(f => (string)f["title"] == App.backupZipName);
			Assert.Equal((string)folder["id"], (string)backup["parents"][0]["id"]);
			Assert.Equal((string)folder["id"], Stored().Properties["folder_id"]);
			Assert.Equal((string)backup["id"], Stored().Properties["file_id"]);
			var content = File.ReadAllText(Path.Combine(Drive, (string)backup["id"]));
			Assert.DoesNotContain("Amy", content);
			// What was uploaded is the backup file in the phone's personal folder.
			Assert.Equal(content, File.ReadAllText(Path.Combine(_dir, "a", App.backupFileName)));
			Assert.Contains("\"Name\":\"Amy\"", await new FileService().Decrypt(content));

			// A second save overwrites the same backup id; the count stays 2, the folder and one
			// backup.
			amy.AgeCheckpoints[0].CompletedDate = new DateTime(2024, 1, 2);
			Save(amy);
			Assert.Equal(2, DriveFiles().Count);
			content = File.ReadAllText(Path.Combine(Drive, (string)backup["id"]));
			Assert.Contains("\"CompletedDate\":\"2024-01-02", await new FileService().Decrypt(content));
		}

		[Fact]
		public void NewPhoneRestoresTheBackup()
		{
			SignedInPhone("a");
			var amy = Amy();
			amy.AgeCheckpoints[0].CompletedDate = new DateTime(2024, 1, 2);
			Save(amy);

			// Phone "b" has no profiles of its own, so what its Profile tab lists can only come
			// from the drive backup.
			SignedInPhone("b");
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
			Assert.Contains("Amy CHILD", _screen);
			var restored = Profiles().Single();
			Assert.Equal("Amy", restored.Name);
			Assert.Equal(amy.AgeCheckpoints.Select(c => c.Name), restored.AgeCheckpoints.Select(c => c.Name));
			Assert.Equal(new DateTime(2024, 1, 2), restored.AgeCheckpoints[0].CompletedDate);
			Assert.Equal("Travel", restored.Vaccinations.Single().VaccinationName);

			// A backup that can't be read leaves the next new phone empty, with the app going.
			File.WriteAllText(Path.Combine(Drive, Stored().Properties["file_id"]), "not a backup");
			// With the backup unreadable, phone "c" must still start and show an empty list.
			SignedInPhone("c");
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
			Assert.DoesNotContain("app error", _screen);
			Assert.Contains("button Create a profile", _screen);
			Assert.Empty(Profiles());
		}

		/// <summary>A phone with no profiles uploads nothing; one with profiles replaces the drive's backup with its own.</summary>
		[Fact]
		public async Task OnlyAPhoneWithProfilesUploads()
		{
			SignedInPhone("a");
			// Signing in with no profiles creates only the folder on the drive.
			Assert.Equal(new[] { App.folderName }, DriveFiles().Select(f => (string)f["title"]));
			Save(Amy());
			var backupId = Stored().Properties["file_id"];

			Phone.Reset(Path.Combine(_dir, "b"), Drive);
			// Ben is written straight into b's database before the app starts there.
			await new SQLiteDatabase().Save(new Profile { Name = "Ben", DateOfBirth = new DateTime(2023, 1, 1) }, false);
			SignedInPhone("b");
			Assert.Equal("Ben", Profiles().Single().Name);
			// Same file id and still two drive files: b's backup overwrote Amy's in place.
			Assert.Equal(backupId, Stored().Properties["file_id"]);
			Assert.Equal(2, DriveFiles().Count);
			var backup = await new FileService().Decrypt(File.ReadAllText(Path.Combine(Drive, backupId)));
			Assert.Contains("\"Name\":\"Ben\"", backup);
			Assert.DoesNotContain("Amy", backup);
		}

		[Fact]
		public async Task StartWithAnExpiredTokenRefreshesItAndBacksUp()
		{
			SignedInPhone("a");
			var amy = Amy();
			Save(amy);
			var account = Stored();
			// Written with DateTime.ToString and read back with Convert.ToDateTime, both in the
			// current culture.
			account.Properties["expiration_date"] = DateTime.Now.AddMinutes(-1).ToString();
			AccountStore.Create(null, App.appName).Save(account, App.appName);
			amy.Name = "Amelia";
			// Renamed after the token expired, so finding Amelia in the backup proves the restart
			// refreshed the token and then uploaded.
			await new SQLiteDatabase().Save(amy, false);

			_phone = Launcher.Start(Path.Combine(_dir, "a"), Drive);
			Assert.Contains("[device] sign-in: token refreshed", _phone.Screen());
			Assert.NotEqual(account.Properties["access_token"], Stored().Properties["access_token"]);
			Assert.True(Convert.ToDateTime(Stored().Properties["expiration_date"]) > DateTime.Now);
			var backup = File.ReadAllText(Path.Combine(Drive, Stored().Properties["file_id"]));
			Assert.Contains("\"Name\":\"Amelia\"", await new FileService().Decrypt(backup));

			// A revoked refresh token leaves the user signed out, asked to sign in again.
			account = Stored();
			account.Properties["expiration_date"] = DateTime.Now.AddMinutes(-1).ToString();
			account.Properties["refresh_token"] = "revoked";
			AccountStore.Create(null, App.appName).Save(account, App.appName);
			_phone = Launcher.Start(Path.Combine(_dir, "a"), Drive);
			_screen = _phone.Screen();
			Assert.Contains("[device] sign-in: refresh refused", _screen);
			Assert.DoesNotContain("app error", _screen);
			Assert.Contains("please log in", _screen);
		}

		[Fact]
		public void UnreachableDriveEndsTheLoadingIndicator()
		{
			SignedInPhone("a");
			Save(Amy());
			// A plain file at the drive's path makes every drive access fail.
			Directory.Delete(Drive, true);
			File.WriteAllText(Drive, "");
			var shown = new List<bool>();
			var listener = new object();
			Xamarin.Forms.MessagingCenter.Subscribe<string, bool>(listener, "Home_ShowLoading", (sender, show) => shown.Add(show));

			// Runs the start's load again with the drive broken; the messages show the indicator
			// turned on (first true) and turned off again (last false).
			Phone.Ui.Invoke(() => ((App)Xamarin.Forms.Application.Current).LoadPage());
			Do("screen");
			Assert.True(shown.First());
			Assert.False(shown.Last());
			Assert.DoesNotContain("\nbusy\n", _screen);
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
			Assert.Contains("label Profile", _screen);
		}
	}
}
