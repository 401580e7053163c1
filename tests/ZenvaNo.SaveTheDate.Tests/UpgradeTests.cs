// Tests of moving profiles from the previous version's database on first launch: the old database
// is made through the old table classes and the app is started on the device.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SQLite;
using StandIn.Device;
using Xunit;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Tests
{
	/// <summary>
	/// These tests share the "Phone" collection with SoundTrackTests, so the two never run at the
	/// same time.
	/// </summary>
	[Collection("Phone")]
	public class UpgradeTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "upgrade-tests-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// Converts a local date, using its local offset, into Unix-epoch milliseconds, which is
		/// the form the old table's dob column holds.
		/// </summary>
		static long JavaMillis(DateTime date) => new DateTimeOffset(date).ToUnixTimeMilliseconds();

		/// <summary>
		/// The previous version's database: two children, the first with a completed checkpoint and
		/// one with an appointment, the second with one checkpoint.
		/// </summary>
		public static void MakeOldDatabase(string path)
		{
			// The using block closes the connection, so the file is released before the app opens
			// it.
			using (var db = new SQLiteConnection(path))
			{
				db.CreateTable<schedule_table>();
				db.CreateTable<immunisation_table_new>();
				var mia = new schedule_table { name = "Mia", dob = JavaMillis(DateTime.Today.AddMonths(-2)), aboriginal = 1, postcode = 2000, doc_name = "Dr Lee", doc_phone_number = "0290001111" };
				var tom = new schedule_table { name = "Tom", dob = JavaMillis(DateTime.Today.AddDays(-10)), postcode = 2150 };
				db.Insert(mia);
				db.Insert(tom);
				// Each checkpoint links to its child through immunisation_id, using the id that
				// the insert gave the child. Completed dates are stored as dd/MM/yyyy text.
				db.Insert(new immunisation_table_new { immunisation_id = mia.id, name = "6 weeks", label = "6 weeks", days_since_birth = 42, leniency_days = 14, about_information = "Six-in-one", completed = 1, completed_date = DateTime.Today.AddDays(-18).ToString("dd/MM/yyyy"), notes = "no fever" });
				db.Insert(new immunisation_table_new { immunisation_id = tom.id, name = "6 weeks", label = "6 weeks", days_since_birth = 42, leniency_days = 14 });
				// The appointment is stored as "dd/MM/yyyy 09:30" text. The test later expects it
				// as that day plus 9.5 hours.
				db.Insert(new immunisation_table_new { immunisation_id = mia.id, name = "4 months", label = "4 months", months_since_birth = 4, leniency_days = 14, doc_appt = 1, doc_appt_date = DateTime.Today.AddDays(30).ToString("dd/MM/yyyy") + " 09:30" });
			}
		}

		Handset _phone;
		string _screen;

		string Data => Path.Combine(_dir, "data");

		/// <summary>
		/// Keeps the new phone in _phone and its first screen in _screen.
		/// </summary>
		void Start() => _screen = (_phone = Launcher.Start(Data, Path.Combine(_dir, "drive"))).Screen();

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>
		/// Taps the number in the first "[n]" marker found on a screen line that also contains the
		/// text.
		/// </summary>
		void Tap(string text) => Do("tap " + Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

		/// <summary>Accepts the disclaimer and its first notice; the "What is new" notice is left open.</summary>
		void Accept()
		{
			Tap("button Accept");
			Do("ok");
		}

		[Fact]
		public async Task FirstLaunchMovesTheOldProfiles()
		{
			// The data folder must exist before the old database file can be written into it.
			Directory.CreateDirectory(Data);
			MakeOldDatabase(Path.Combine(Data, "immunisation.db"));
			Start();
			// The count in the toast matches the two schedule_table rows.
			Assert.Contains("[device] toast Moving 2 profiles from the previous version", _screen);
			Accept();
			Assert.Contains("-- alert: What is new / This app has been updated based on user feedback. You can now", _screen);
			Assert.Contains("Data from existing profiles has automatically migrated", _screen);
			Do("ok");
			// Past the log-in prompt and the sign-in browser, then the profile list.
			Do("ok");
			Do("cancel");
			// Reminders are set for what is still to do.
			Do("alarms");
			Assert.Contains("Mia's 4 months vaccination", _screen);
			Assert.Contains("Tom's 6 weeks vaccination", _screen);
			Assert.DoesNotContain("Mia's 6 weeks", _screen);
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
			Assert.Contains("Mia CHILD", _screen);
			Assert.Contains("Tom CHILD", _screen);
			Tap("Mia CHILD");
			Assert.Contains("6 weeks 6 weeks HAS BEEN COMPLETED", _screen);
			Tap("4 months 4 months DUE");
			// The appointment shows as the upper-cased "MMM dd, yyyy" date, formatted in the
			// current culture, followed by the time.
			Assert.Contains(DateTime.Today.AddDays(30).ToString("MMM dd, yyyy").ToUpper() + " 09:30 AM", _screen);

			// Reads the migrated store directly, after the app has run.
			var profiles = (await new SQLiteDatabase().GetAll()).ToList();
			Assert.Equal(new[] { "Mia", "Tom" }, profiles.Select(p => p.Name));
			var mia = profiles[0];
			Assert.Equal(DateTime.Today.AddMonths(-2), mia.DateOfBirth);
			Assert.True(mia.IsAboriginal);
			Assert.Equal("2000", mia.Postcode);
			Assert.Equal("Dr Lee", mia.DoctorName);
			Assert.Equal(AgeGroup.Child, mia.AgeGroup);
			Assert.Equal(new[] { "6 weeks", "4 months" }, mia.AgeCheckpoints.Select(c => c.Name));
			Assert.Equal(DateTime.Today.AddDays(-18), mia.AgeCheckpoints[0].CompletedDate);
			Assert.Equal("no fever", mia.AgeCheckpoints[0].Notes);
			Assert.Equal(DateTime.Today.AddDays(30).AddHours(9.5), mia.AgeCheckpoints[1].AppointmentDate);
			Assert.Null(mia.AgeCheckpoints[1].CompletedDate);
			Assert.Equal(4, mia.AgeCheckpoints[1].DueSinceBirthInMonths);
			Assert.Single(profiles[1].AgeCheckpoints);
			// The old database file is kept as a copy under data/backup.
			Assert.True(File.Exists(Path.Combine(Data, "backup", "immunisation.db")));
		}

		[Fact]
		public async Task ALaterStartMovesNothingAgain()
		{
			Directory.CreateDirectory(Data);
			MakeOldDatabase(Path.Combine(Data, "immunisation.db"));
			Start();
			// A first start with an old database records versions {1, 1, 0}. A fresh phone records
			// {0, 0, 0}.
			Assert.Equal(new[] { 1, 1, 0 }, new UpgradeManager().GetVersions());
			// Quit before accepting: the disclaimer, and with it the upgrade, comes again.
			Start();
			Assert.StartsWith("== DisclaimerPage", _screen);
			// No migration output appears on the second start.
			Assert.DoesNotContain("PROFILE MIGRATE", _screen);
			// The profiles are not copied twice: two remain, not four.
			Assert.Equal(2, (await new SQLiteDatabase().GetAll()).Count());
		}

		[Fact]
		public async Task FreshPhoneMovesNothing()
		{
			Start();
			Assert.Equal(new[] { 0, 0, 0 }, new UpgradeManager().GetVersions());
			Accept();
			// A fresh phone gets different "What is new" text from a phone whose profiles were
			// moved.
			Assert.Contains("-- alert: What is new / This app has been updated based on user feedback. Some users with older versions", _screen);
			// No database file exists at the path UpgradeManager reports.
			Assert.False(File.Exists(new UpgradeManager().GetDatabasePath()));
			Assert.Empty(await new SQLiteDatabase().GetAll());
		}
	}
}
