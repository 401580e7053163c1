// Tests of the cloud backup: phones started on the device stand-in share one drive folder; the
// start (ChromePage.OnAppearing) and every SQLiteDatabase.Save hand on to CloudService.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using StandIn;
using StandIn.Device;
using Xamarin.Auth;
using Xunit;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class CloudBackupTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "cloud-" + Guid.NewGuid().ToString("N"));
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
			_phone = Launcher.Start(Path.Combine(_dir, name), Drive);
			_screen = _phone.Screen();
			Tap("button Accept");
			Do("ok");
			Do("ok");
			Do("ok");
			Do("ok");
			Assert.StartsWith("== ChromePage", _screen);
		}

		static void Save(Profile profile)
		{
			Phone.Ui.Invoke(() => new SQLiteDatabase().Save(profile).Wait());
			Phone.Ui.WaitIdle();
		}

		static List<Profile> Profiles() => new SQLiteDatabase().GetAll().Result.ToList();

		static Account Stored() => AccountStore.Create(null).FindAccountsForService(App.appName).Single();

		List<JObject> DriveFiles() => Directory.GetFiles(Drive, "*.json").Select(p => JObject.Parse(File.ReadAllText(p))).ToList();

		static Profile Amy()
		{
			var amy = new Profile { Name = "Amy", AgeGroup = AgeGroup.Child, DateOfBirth = new DateTime(2024, 1, 1) };
			amy.AgeCheckpoints.AddRange(new ScheduleDownloader().Download(AgeGroup.Child).Result);
			amy.Vaccinations.Add(new Vaccination { VaccinationName = "Travel", VaccinationDate = new DateTime(2024, 5, 1) });
			return amy;
		}

		[Fact]
		public void ProfileChangesUploadTheEncryptedBackup()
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
			Assert.Contains("\"Name\":\"Amy\"", new FileService().Decrypt(content).Result);

			amy.AgeCheckpoints[0].CompletedDate = new DateTime(2024, 1, 2);
			Save(amy);
			Assert.Equal(2, DriveFiles().Count);
			content = File.ReadAllText(Path.Combine(Drive, (string)backup["id"]));
			Assert.Contains("\"CompletedDate\":\"2024-01-02", new FileService().Decrypt(content).Result);
		}
	}
}
