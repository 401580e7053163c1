// Tests of the reminders: NotifyService's rules, with the alarms read back from the phone, and the
// jobs of the reminders on the device (an alarm goes off, its notification is tapped, the app
// opens on that profile).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using StandIn;
using StandIn.Device;
using Xunit;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class NotifyServiceTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "notify-" + Guid.NewGuid().ToString("N"));
		readonly Handset _phone;
		readonly SQLiteDatabase _db;
		string _screen;

		public NotifyServiceTests()
		{
			_phone = Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			_db = new SQLiteDatabase();
		}

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>Taps the first element whose line on the screen contains the text.</summary>
		void Tap(string text) => Do("tap " + Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value);

		/// <summary>Past the disclaimer, its notices and the sign-in (not signing in), to the profile list.</summary>
		void OpenProfiles()
		{
			Do("screen");
			Tap("button Accept");
			Do("ok");
			Do("ok");
			Do("ok");
			Do("cancel");
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
		}

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		static DateTime Today => DateTime.Today;

		/// <summary>A stored profile with its schedule's checkpoints (copies), its reminders ensured.</summary>
		Profile Save(string name, AgeGroup group, DateTime born, DateTime? pregnantDue = null, params string[] extraCheckpoints)
		{
			var profile = new Profile { Name = name, AgeGroup = group, DateOfBirth = born, IsPregnant = pregnantDue != null, PregnantDueDate = pregnantDue };
			var checkpoints = ApplicationBag.GetAgeCheckPoints(group, group == AgeGroup.Adult && profile.IsPregnant)
				.Concat(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true).Where(c => extraCheckpoints.Contains(c.Name)));
			profile.AgeCheckpoints.AddRange(checkpoints.Select(c => JsonConvert.DeserializeObject<AgeCheckpoint>(JsonConvert.SerializeObject(c))));
			_db.Save(profile, false).Wait();
			NotifyService.Ensure(profile);
			return profile;
		}

		/// <summary>The alarms of one of the person's checkpoints, as days from today; each goes off at 8am.</summary>
		static int[] Days(string name, string checkpoint)
		{
			var title = name + "'s " + checkpoint + " vaccination";
			lock (Phone.Alarms)
			{
				var times = Phone.Alarms.Where(a => a.Text.Substring(17).StartsWith(title))
					.Select(a => DateTime.ParseExact(a.Text.Substring(0, 16), "yyyy-MM-dd HH:mm", null)).ToList();
				Assert.All(times, t => Assert.Equal(8, t.Hour));
				Assert.All(times, t => Assert.True(t > DateTime.Now));
				return times.Select(t => (t.Date - Today).Days).OrderBy(d => d).ToArray();
			}
		}

		/// <summary>The days of reminders still to come; today's is gone after 8am.</summary>
		static int[] ToCome(params int[] days) => days.Where(d => Today.AddDays(d).AddHours(8) > DateTime.Now).ToArray();

		/// <summary>On the device: the person's checkpoint page, opened from the profile list and the schedule.</summary>
		void OpenCheckpoint(string name, string checkpoint)
		{
			OpenProfiles();
			Tap(name + " CHILD");
			Tap(checkpoint + " DUE");
		}

		[Fact]
		public void ChildBornTenDaysAgoGetsRemindersTheCheckpointPageCountsTo()
		{
			Save("Sam", AgeGroup.Child, Today.AddDays(-10));
			Do("alarms");
			Assert.Contains("[device] alarm 1: " + Today.AddDays(4).ToString("yyyy-MM-dd") + " 08:00 Sam's Birth vaccination — Due since ", _screen);

			// 6 weeks is due in 32 days: the page counts 18 days to the reminder two weeks before.
			Assert.Equal(new[] { 18, 27, 46, 47, 53, 60 }, Days("Sam", "6 weeks"));
			OpenCheckpoint("Sam", "6 weeks");
			Assert.Contains("label Next reminder in\nlabel 18 days\n", _screen);
		}

		[Fact]
		public void OverdueRemindersCountFromTheLenientDueDate()
		{
			// Birth was due 15 days ago with 7 days of leniency: of the reminders on the lenient
			// date, a day, a week and two weeks after it, only the last is still to come.
			Save("Amy", AgeGroup.Child, Today.AddDays(-15));
			Assert.Equal(new[] { 6 }, Days("Amy", "Birth"));
			// 12 months has a month of leniency, counted as 30 days.
			var due = (Today.AddDays(-15).AddMonths(12) - Today).Days;
			Assert.Equal(new[] { due - 14, due - 5, due + 30, due + 31, due + 37, due + 44 }, Days("Amy", "12 months"));
		}

		[Fact]
		public void MarkingACheckpointCompletedRemovesOnlyItsReminders()
		{
			Save("Sam", AgeGroup.Child, Today.AddDays(-10));
			var others = Days("Sam", "4 months");
			var left = Phone.Alarms.Count - Days("Sam", "6 weeks").Length;
			OpenCheckpoint("Sam", "6 weeks");
			Tap("button Vaccination completed");
			// Ensure runs in the background: all of Sam's reminders go, then the set comes back.
			for (var i = 0; i < 100 && !(Days("Sam", "6 weeks").Length == 0 && Phone.Alarms.Count == left); i++)
				Thread.Sleep(50);

			Assert.Empty(Days("Sam", "6 weeks"));
			Assert.Equal(others, Days("Sam", "4 months"));
			Assert.Equal(new[] { 4, 11 }, Days("Sam", "Birth"));
		}

		[Fact]
		public void AnAppointmentDropsTheRemindersBeforeTheDueDate()
		{
			var sam = Save("Sam", AgeGroup.Child, Today.AddDays(-10));
			sam.AgeCheckpoints.First(c => c.Name == "6 weeks").AppointmentDate = Today.AddDays(30);
			NotifyService.Ensure(sam);
			Assert.Equal(new[] { 46, 47, 53, 60 }, Days("Sam", "6 weeks"));
		}

		[Fact]
		public void TappingAFiredReminderOpensThatProfile()
		{
			Save("Amy", AgeGroup.Child, Today.AddDays(-100));
			Save("Sam", AgeGroup.Child, Today.AddDays(-10));
			OpenProfiles();

			Do("fire 1");
			Assert.Contains("[device] alarm went off: ", _screen);
			Assert.Contains("[device] notification 1: Amy's 4 months vaccination", _screen);
			Do("open 1");
			Assert.Contains("label AMY'S", _screen);
			Assert.Contains("row: ", _screen);
			Assert.DoesNotContain("notification 1:", _screen);
			// Past the sign-in the new start asks for, the profile stays open.
			Do("ok");
			Do("cancel");
			Assert.Contains("label AMY'S", _screen);
			Assert.DoesNotContain("-- alert", _screen);
		}

		[Fact]
		public void PregnancyRemindersComeWeekly()
		{
			// Due in 12 weeks: the flu checkpoint's leniency runs to the due date, whooping
			// cough's to 4 weeks from now.
			Save("Ann", AgeGroup.Adult, Today.AddYears(-30), Today.AddDays(84));
			Assert.Equal(ToCome(0, 7, 14, 21, 28, 35, 42, 49, 56, 63, 70, 77, 84), Days("Ann", "Influenza"));
			Assert.Equal(ToCome(0, 7, 14, 21, 28), Days("Ann", "Whooping cough"));
		}

		[Fact]
		public void AnAdolescentIsRemindedOnlyOfPregnancyCheckpoints()
		{
			Save("Zoe", AgeGroup.Adolescent, Today.AddYears(-12).AddDays(30), Today.AddDays(84), "Whooping cough");
			Assert.Empty(Days("Zoe", "Year 7"));
			Assert.Equal(ToCome(0, 7, 14, 21, 28), Days("Zoe", "Whooping cough"));
		}

		[Fact]
		public void DeletingAProfileRemovesOnlyItsReminders()
		{
			Save("Amy", AgeGroup.Child, Today.AddDays(-100));
			Save("Sam", AgeGroup.Child, Today.AddDays(-10));
			OpenProfiles();
			Tap("button Edit");
			// Amy's row comes first.
			Tap("button Delete");
			Do("alarms");
			Assert.DoesNotContain("Amy's", _screen);
			Assert.Contains("Sam's 6 weeks vaccination", _screen);
		}

		[Fact]
		public void TheSoundTrackHasAnOngoingNotification()
		{
			NotifyService.CreateLullabyNotification("lullaby 1");
			lock (Phone.Notifications) Assert.Equal("Now playing — lullaby 1 (ongoing)", Phone.Notifications.Single().Text);
			NotifyService.DeleteLullabyNotification("lullaby 1");
			lock (Phone.Notifications) Assert.Empty(Phone.Notifications);
		}
	}
}
