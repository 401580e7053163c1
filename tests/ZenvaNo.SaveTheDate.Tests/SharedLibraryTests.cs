// Tests of the shared library: schedules, the profile database, the schedule's number format and
// the settings, on a fresh phone with Forms started as MainActivity starts it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIn;
using Xamarin.Forms;
using Xunit;
using Settings = ZenvaNo.SaveTheDate.Helpers.Settings;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class SharedLibraryTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "shared-tests-" + Guid.NewGuid().ToString("N"));

		public SharedLibraryTests()
		{
			// xUnit builds a new instance for each test, so each test starts with empty storage
			// and Forms started.
			Phone.Reset(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			Phone.Ui.Invoke(() => Forms.Init(new Android.App.Activity(), null));
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		static IEnumerable<string> Names(IEnumerable<AgeCheckpoint> checkpoints) => checkpoints.Select(c => c.Name);

		[Fact]
		public async Task EachAgeGroupGetsItsSchedule()
		{
			var downloader = new ScheduleDownloader();
			var child = await downloader.Download(AgeGroup.Child);
			var adolescent = await downloader.Download(AgeGroup.Adolescent);
			// For Adult, the download returns the pregnancy schedule.
			var pregnancy = await downloader.Download(AgeGroup.Adult);
			Assert.Equal(new[] { "Birth", "6 weeks", "4 months", "6 months", "12 months", "18 months", "4 years" }, Names(child));
			Assert.Equal(new[] { "Year 7", "Year 10" }, Names(adolescent));
			Assert.Equal(new[] { "Influenza", "Whooping cough" }, Names(pregnancy));
			// Pregnancy checkpoints count from the due date, so they fall before it.
			Assert.All(pregnancy, c => Assert.True(c.DueSinceBirthInDays < 0));

			ApplicationBag.Initialise();
			Assert.Equal(Names(child), Names(ApplicationBag.GetAgeCheckPoints(AgeGroup.Child)));
			Assert.Equal(Names(adolescent), Names(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adolescent)));
			// Without pregnancy, an adult gets an empty list, while a pregnant adolescent gets
			// null; ScheduleDetailsTests.NewProfile relies on that null.
			Assert.Empty(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult));
			Assert.Equal(Names(pregnancy), Names(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true)));
			Assert.Null(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adolescent, true));

			// The name lookup ignores case, and a name outside that group's schedule gives an
			// empty string.
			Assert.Equal(child[1].About, ApplicationBag.GetScheduleInfo(AgeGroup.Child, "6 WEEKS"));
			Assert.Equal(pregnancy[1].About, ApplicationBag.GetScheduleInfo(AgeGroup.Adult, "whooping cough"));
			Assert.Equal(string.Empty, ApplicationBag.GetScheduleInfo(AgeGroup.Child, "Year 7"));
		}

		static Profile NewProfile(string name, AgeGroup ageGroup) =>
			new Profile { Name = name, AgeGroup = ageGroup, DateOfBirth = new DateTime(2020, 1, 1) };

		[Fact]
		public async Task DatabaseKeepsProfilesWithTheirRows()
		{
			var db = new SQLiteDatabase();
			var sam = NewProfile("Sam", AgeGroup.Child);
			sam.AgeCheckpoints.Add(new AgeCheckpoint { CheckpointId = 1, Name = "Birth" });
			sam.AgeCheckpoints.Add(new AgeCheckpoint { CheckpointId = 2, Name = "6 weeks" });
			sam.Vaccinations.Add(new Vaccination { VaccinationName = "Flu", VaccinationDate = new DateTime(2024, 5, 1) });
			sam.Vaccinations.Add(new Vaccination { VaccinationName = "Travel", VaccinationDate = new DateTime(2024, 3, 1) });
			await db.Save(sam, false);
			// The first save assigns the profile's Id.
			Assert.NotEqual(0, sam.Id);

			// Saving a stored profile again replaces its rows instead of adding to them.
			sam.AgeCheckpoints[0].CompletedDate = new DateTime(2020, 1, 2);
			await db.Save(sam, false);
			var back = await db.GetProfile(sam.Id);
			Assert.Equal("Sam", back.Name);
			Assert.Equal(new[] { "Birth", "6 weeks" }, Names(back.AgeCheckpoints));
			Assert.Equal(new DateTime(2020, 1, 2), back.AgeCheckpoints[0].CompletedDate);
			Assert.Equal(new[] { "Flu", "Travel" }, back.Vaccinations.Select(v => v.VaccinationName));

			// Children first, then adolescents, then adults, each by name; vaccinations by date.
			await db.Save(NewProfile("Ann", AgeGroup.Adult), false);
			await db.Save(NewProfile("Bob", AgeGroup.Adolescent), false);
			await db.Save(NewProfile("Amy", AgeGroup.Child), false);
			var all = (await db.GetAll()).ToList();
			Assert.Equal(new[] { "Amy", "Sam", "Bob", "Ann" }, all.Select(p => p.Name));
			// Sam's vaccinations come back by date: Travel in March before Flu in May.
			Assert.Equal(new[] { "Travel", "Flu" }, all[1].Vaccinations.Select(v => v.VaccinationName));

			await db.Delete(sam.Id);
			Assert.Null(await db.GetProfile(sam.Id));
			// The delete also removes the checkpoint and vaccination rows whose ReferenceId is
			// Sam's.
			Assert.Equal(0, db.Database.Table<AgeCheckpoint>().Count(c => c.ReferenceId == sam.Id));
			Assert.Equal(0, db.Database.Table<Vaccination>().Count(v => v.ReferenceId == sam.Id));
			Assert.Equal(3, (await db.GetAll()).Count());
		}

		[Fact]
		public void ScheduleDashMeansZero()
		{
			// A "-" for days reads as 0, and serialising writes the 0 back as "-" while months
			// come out as the string "4".
			var checkpoint = JsonConvert.DeserializeObject<AgeCheckpoint>("{\"days-since-birth\": \"-\", \"months-since-birth\": 4}");
			Assert.Equal(0, checkpoint.DueSinceBirthInDays);
			Assert.Equal(4, checkpoint.DueSinceBirthInMonths);

			var json = JObject.Parse(JsonConvert.SerializeObject(checkpoint));
			Assert.Equal("-", (string)json["days-since-birth"]);
			Assert.Equal("4", (string)json["months-since-birth"]);
		}

		[Fact]
		public void SettingsStayInTheStorageFolder()
		{
			var dataDir = Phone.DataDir;
			Assert.False(Settings.DisclaimerAccepted);
			Settings.DisclaimerAccepted = true;
			Settings.AddEventId("SAM's Birth Vaccination", "7");

			// Settings live in the data folder, so a different folder starts from defaults and
			// returning to the first one restores them.
			Phone.Reset(Path.Combine(_dir, "other"), Phone.DriveDir);
			Assert.False(Settings.DisclaimerAccepted);
			Assert.Null(Settings.GetEventId("SAM's Birth Vaccination"));

			Phone.Reset(dataDir, Phone.DriveDir);
			Assert.True(Settings.DisclaimerAccepted);
			// Nothing here sets UpgradeSuccessful, so it keeps its default of false.
			Assert.False(Settings.UpgradeSuccessful);
			Assert.Equal("7", Settings.GetEventId("SAM's Birth Vaccination"));
		}
	}
}
