// Tests of a profile's schedule and its checkpoint pages: the jobs run on the device stand-in
// (profiles stored in the app's database, the details opened through ChromePage's navigation), and
// the due-text and reminder rules read through the page models' own members.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StandIn;
using StandIn.Device;
using Xamarin.Forms;
using Xunit;
using Settings = ZenvaNo.SaveTheDate.Helpers.Settings;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class ScheduleDetailsTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "schedule-" + Guid.NewGuid().ToString("N"));
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		/// <summary>
		/// Captured once, when the class is first used, so every expected date in these tests
		/// counts from the same day as the profiles built from it.
		/// </summary>
		static readonly DateTime Today = DateTime.Today;

		/// <summary>
		/// Formats the way the pages show due dates; in an English culture, with today 1 March
		/// 2025, Date(20) gives "MAR 21, 2025".
		/// </summary>
		static string Date(int days) => Today.AddDays(days).ToString("MMM d, yyyy").ToUpper();

		/// <summary>A profile with its own copies of its schedule's checkpoints, first and last marked.</summary>
		static Profile NewProfile(AgeGroup group, DateTime born, bool pregnant = false)
		{
			ApplicationBag.Initialise();
			var profile = new Profile { Name = "Sam", AgeGroup = group, DateOfBirth = born, IsPregnant = pregnant, PregnantDueDate = pregnant ? Today.AddDays(161) : (DateTime?)null };
			// GetAgeCheckPoints(Adolescent, true) returns null (SharedLibraryTests asserts it), so
			// for a pregnant adolescent the ?? joins the adolescent schedule and the pregnancy
			// one: Year 7, Year 10, Influenza, Whooping cough.
			var schedule = (ApplicationBag.GetAgeCheckPoints(group, pregnant) ?? ApplicationBag.GetAgeCheckPoints(group).Concat(ApplicationBag.GetAgeCheckPoints(AgeGroup.Adult, true)).ToList());
			// The JSON round trip gives the profile its own copies, so flags and dates set on them
			// leave the schedule's shared checkpoints untouched.
			profile.AgeCheckpoints.AddRange(schedule.Select(c => JsonConvert.DeserializeObject<AgeCheckpoint>(JsonConvert.SerializeObject(c))));
			// Row backgrounds depend on these flags: the first row gets the top image and the last
			// row the bottom one.
			profile.AgeCheckpoints.First().IsFirst = profile.AgeCheckpoints.Last().IsLast = true;
			return profile;
		}

		/// <summary>
		/// Starts the app past the notices and the sign-in and opens the profile's details: a child
		/// born 22 days ago, Aboriginal, the last checkpoint done, stored first unless given again.
		/// </summary>
		Profile Open(Profile again = null, Action<Profile> edit = null)
		{
			// Each call points the phone at this test's folders, so a second Open in the same test
			// finds what the first one stored.
			Phone.Reset(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			// With both flags set, the disclaimer and its notices are skipped, leaving only the
			// log-in prompt and the sign-in browser that ok and cancel dismiss.
			Settings.DisclaimerAccepted = Settings.NotUpToDateLatestVersion = true;
			_phone = Launcher.Start(Phone.DataDir, Phone.DriveDir);
			Do("ok");
			Do("cancel");
			// A profile passed in is already stored, so it is opened as it is and not saved again.
			var sam = again ?? NewProfile(AgeGroup.Child, Today.AddDays(-22));
			if (again == null)
			{
				sam.IsAboriginal = true;
				sam.AgeCheckpoints.Last().CompletedDate = Today.AddDays(-1);
				// The caller's edit runs before the save, so changes such as the doctor's details
				// reach the database.
				edit?.Invoke(sam);
				// The save gives the profile the Id that the navigation below uses.
				new SQLiteDatabase().Save(sam, false).Wait();
			}
			// Navigation runs on the phone's UI thread and goes straight to the details page by
			// profile id, without passing through the profile list.
			Phone.Ui.Invoke(() => ((ChromePage)Application.Current.MainPage).NavigateTo<ScheduleDetailsPageModel>(sam.Id));
			// The last Do came before the navigation, so the screen is read again.
			Do("screen");
			return sam;
		}

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>Taps the element whose line on the screen contains the text.</summary>
		void Tap(string text)
		{
			// Takes the bracketed number at the start of the first line containing the text; for
			// example, "[7] row: … 6 weeks …" gives "7". The text is escaped, so brackets and
			// parentheses in it match literally.
			var n = Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;
			// A failed Match gives an empty group value; failing here prints the screen instead of
			// sending a tap with no number.
			Assert.True(n != "", text + " not on the screen:\n" + _screen);
			Do("tap " + n);
		}

		/// <summary>
		/// Reads the checkpoint straight from its table by name; it is unique because each of these
		/// tests stores one profile.
		/// </summary>
		AgeCheckpoint Stored(string name) => new SQLiteDatabase().Database.Table<AgeCheckpoint>().First(c => c.Name == name);

		[Fact]
		public void DetailsListEveryCheckpointWithItsDueState()
		{
			Open();
			Assert.Contains("label SAM'S\nlabel CHILD VACCINATION PROFILE\nlabel BORN: " + Today.AddDays(-22).ToString("MMM dd, yyyy").ToUpper(), _screen);
			Assert.Contains("label SCHEDULED VACCINES", _screen);
			Assert.Contains("row: schedule_table_item_top_bg_error.png circle_button_error.png Birth Birth DUE: 2 WEEKS AGO", _screen);
			// The 6 weeks checkpoint falls 42 days after birth; Sam was born 22 days ago, so it is
			// due in 20 days.
			Assert.Contains("row: schedule_table_item_bg.png circle_button_off.png 6 weeks 6 weeks DUE: " + Date(20), _screen);
			Assert.Contains("row: schedule_table_item_bot_bg_complete.png circle_button_ontick.png 4 years 4 years HAS BEEN COMPLETED", _screen);
			// One row for each of the child schedule's seven checkpoints.
			Assert.Equal(7, Regex.Matches(_screen, "row: ").Count);
			// Shown because Open marks Sam as Aboriginal.
			Assert.Contains("web: Aboriginal and Torres Strait Islander people", _screen);
			Assert.Contains("button Record all other vaccines here", _screen);
		}

		[Fact]
		public void CheckpointShowsItsInformationDueTextAndReminder()
		{
			Open();
			Tap("6 weeks");
			Assert.Contains("label 6 WEEKS VACCINATION\nlabel DUE: " + Date(20) + "\nweb: Six-in-one injection", _screen);
			// Due in 20 days, so the reminder 14 days before the due date comes 6 days from now.
			Assert.Contains("label Next reminder in\nlabel 6 days", _screen);
		}

		[Fact]
		public void AppointmentPutsAnEventOnTheCalendarAndMovesIt()
		{
			Open();
			Tap("6 weeks");
			Tap("button Doctor's appointment made");
			// The first tap sets the appointment to today at midnight and adds a calendar event;
			// the next tap clears both.
			Assert.Contains("[device] calendar event added: SAM's 6 weeks Vaccination at " + Today.ToString("yyyy-MM-dd 00:00"), _screen);
			Assert.Equal(Today, Stored("6 weeks").AppointmentDate);
			Tap("button Doctor's appointment made");
			Assert.Contains("[device] calendar event deleted: SAM's 6 weeks Vaccination", _screen);
			Assert.Null(Stored("6 weeks").AppointmentDate);

			Tap("button Doctor's appointment made");
			// The date button shows the current appointment; picking a date and then a time moves
			// it.
			Tap("button " + Date(0) + " 12:00 AM");
			Do("pick " + Today.AddDays(3).ToString("yyyy-MM-dd"));
			Do("pick 10:30");
			// Moving an appointment deletes the old event before inserting the new one.
			Assert.Contains("[device] calendar event deleted: SAM's 6 weeks Vaccination\n[device] calendar insert: title=SAM's 6 weeks Vaccination", _screen);
			Assert.Equal(Today.AddDays(3).AddHours(10.5), Stored("6 weeks").AppointmentDate);
			Tap("button Doctor's appointment made");
			Assert.Null(Stored("6 weeks").AppointmentDate);
		}

		[Fact]
		public async Task CompletionShowsOnThePageAndInTheList()
		{
			var sam = Open();
			Tap("6 weeks");
			Tap("button Vaccination completed");
			Assert.Contains("label HAS BEEN COMPLETED", _screen);
			Tap("button " + Date(0));
			Do("pick " + Today.AddDays(2).ToString("yyyy-MM-dd"));
			// A completion date in the future is refused with an alert, and the stored date stays
			// today.
			Assert.Contains("-- alert: Invalid completion date", _screen);
			Do("ok");
			Assert.Equal(Today, Stored("6 weeks").CompletedDate);
			Do("back");
			Assert.Contains("circle_button_ontick.png 6 weeks 6 weeks HAS BEEN COMPLETED", _screen);

			// The last open checkpoint of a child completes the schedule.
			foreach (var checkpoint in sam.AgeCheckpoints.Where(c => c.Name != "Birth"))
				checkpoint.CompletedDate = Today;
			await new SQLiteDatabase().Save(sam, false);
			// Reopens on the same folders, where only Birth is still open.
			Open(sam);
			Tap("Birth");
			Tap("button Vaccination completed");
			Assert.Contains("-- alert: Congratulations", _screen);
		}

		[Fact]
		public void NotesAreSavedAndKept()
		{
			var sam = Open();
			Tap("6 weeks");
			Do("type " + Regex.Match(_screen, @"\[(\d+)\] editor").Groups[1].Value + " Bring the blue book");
			Tap("button Save notes");
			Assert.Contains("button Saved", _screen);
			// After the wait, the button's "Saved" goes back to "Save notes".
			Do("wait 1.5");
			Assert.Contains("button Save notes", _screen);

			Open(sam);
			Tap("6 weeks");
			Assert.Contains("editor \"Bring the blue book\"", _screen);
		}

		[Fact]
		public void CallDoctorDialsTheNumber()
		{
			Open(edit: p => { p.DoctorName = "Dr Lee"; p.DoctorPhoneNumber = "0299990000"; });
			Tap("6 weeks");
			Tap("button Call Dr Lee");
			Assert.Contains("[device] call tel:0299990000", _screen);
		}

		/// <summary>The rows of a stored profile's details and each checkpoint's page, loaded as the pages load them.</summary>
		static (AgeCheckpointListItemModel Row, AgeCheckpointPageModel Page, ScheduleDetailsPageModel Details)[] Load(Profile profile)
		{
			var db = new SQLiteDatabase();
			// Saved first so that details.Load can find the profile by its Id.
			db.Save(profile, false).Wait();
			var details = new ScheduleDetailsPageModel(db);
			details.Load(profile.Id).Wait();
			return details.AgeCheckpoints.Select(row =>
			{
				var page = new AgeCheckpointPageModel(db);
				// One page model for each row, so each tuple pairs a row with the page of the same
				// checkpoint.
				page.Load(new AgeCheckpointParams(profile, null, row.AgeCheckpoint), null).Wait();
				return (row, page, details);
			}).ToArray();
		}

		/// <summary>
		/// Row images are file image sources; the cast fails for any other kind.
		/// </summary>
		static string File(ImageSource image) => ((FileImageSource)image).File;

		/// <summary>Runs the rule tests on a phone with Forms started, as MainActivity starts it.</summary>
		void OnPhone(Action test)
		{
			Phone.Reset(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"));
			Phone.Ui.Invoke(() =>
			{
				// The page models are built on the UI thread after Forms is started and the
				// schedules are loaded.
				Forms.Init(new Android.App.Activity(), null);
				ApplicationBag.Initialise();
				test();
			});
		}

		[Fact]
		public void OverdueCountsFromTheLenientDate() => OnPhone(() =>
		{
			var sam = new Profile { Name = "Sam", AgeGroup = AgeGroup.Child, DateOfBirth = Today };
			foreach (var (days, leniencyDays, leniencyMonths) in new[] { (-10, 14, 0), (-40, 5, 1), (-60, 7, 0), (20, 0, 0), (10, 0, 0) })
				sam.AgeCheckpoints.Add(new AgeCheckpoint { Name = "Due " + days, DueSinceBirthInDays = days, LeniencyInDays = leniencyDays, LeniencyInMonths = leniencyMonths });
			sam.AgeCheckpoints[0].IsFirst = sam.AgeCheckpoints[4].IsLast = true;
			sam.AgeCheckpoints[4].AppointmentDate = Today.AddDays(5);
			var all = Load(sam);

			// Overdue text counts from the lenient date. For example, the checkpoint due 40 days
			// ago, with 5 days and a month of leniency, ends its leniency 5 days ago; the one due
			// 60 days ago with 7 days of leniency ended 53 days ago, which reads as 1 month.
			Assert.Equal(new[] { "DUE NOW", "DUE: 5 DAYS AGO", "DUE: 1 MONTH AGO", "DUE: " + Date(20), "DUE: " + Date(10) }, all.Select(p => p.Page.DueText));
			Assert.Equal(all.Select(p => p.Page.DueText), all.Select(p => p.Row.DueText));
			// Reminders step to 14, 5 and 1 days before due, then 3, 7 and 14 days after the lenient
			// date; with an appointment they come 3 days after the count.
			Assert.Equal(new[] { "Next reminder in 3 days", "Next reminder in 2 days", " ", "Next reminder in 6 days", "Next reminder in 13 days" },
				all.Select(p => p.Page.ReminderPrefix + " " + p.Page.ReminderText));
			// The third checkpoint's leniency ended 53 days ago, past its last reminder, so it has
			// no reminder to show.
			Assert.Equal(new[] { true, true, false, true, true }, all.Select(p => p.Page.ReminderVisibility));

			// The first checkpoint is still within its leniency, so it is not overdue.
			Assert.Equal(new[] { false, true, true, false, false }, all.Select(p => p.Row.IsOverdue));
			// Overdue middle rows get the error background, and the first and last rows keep their
			// top and bottom images.
			Assert.Equal(new[] { "schedule_table_item_top_bg.png", "schedule_table_item_bg_pressed_error.png", "schedule_table_item_bg_pressed_error.png", "schedule_table_item_bg.png", "schedule_table_item_bot_bg.png" },
				all.Select(p => File(p.Row.BackgroundImage)));
			Assert.Equal(new[] { "circle_button_off.png", "circle_button_error.png" }, all.Take(2).Select(p => File(p.Row.CheckmarkImage)));
		});

		[Fact]
		public void PregnancyCheckpointsCountFromTheDueDate() => OnPhone(() =>
		{
			var ann = Load(NewProfile(AgeGroup.Adult, Today.AddYears(-30), true));
			// The pregnancy due date is 161 days away, and whooping cough's due date is 21 days
			// away, 140 days before it.
			Assert.Equal(new[] { "DUE NOW", "DUE: " + Date(21) }, ann.Select(p => p.Page.DueText));
			// Pregnancy reminders come weekly up to 14 days before due, without the 9 o'clock shift.
			Assert.Equal(new[] { "Next reminder today", "Next reminder in 7 days" }, ann.Select(p => p.Page.ReminderPrefix + " " + p.Page.ReminderText));
			Assert.Equal("DUE DATE: " + Today.AddDays(161).ToString("MMM dd, yyyy").ToUpper(), ann[0].Page.PregnancyText);
			Assert.Contains(Util.GetTextResource("ScheduleDetailsPregnancyInfo"), ann[0].Details.DisplayInfo.Html);

			var late = NewProfile(AgeGroup.Adult, Today.AddYears(-30), true);
			late.PregnantDueDate = Today.AddDays(-100);
			var overdue = Load(late)[0];
			// With the pregnancy due 100 days ago, influenza is overdue and has no reminder left.
			Assert.Equal("DUE: 3 MONTHS AGO", overdue.Page.DueText);
			Assert.Null(overdue.Page.ReminderText);
			Assert.False(overdue.Page.ReminderVisibility);
			Assert.Equal("schedule_table_item_top_bg_error.png", File(overdue.Row.BackgroundImage));
		});

		[Fact]
		public void AdolescentsShowOnlyCompletionAndPregnancyDates() => OnPhone(() =>
		{
			var bob = NewProfile(AgeGroup.Adolescent, Today.AddYears(-16));
			bob.AgeCheckpoints[1].CompletedDate = Today;
			var school = Load(bob);
			// A school checkpoint shows no due text until it is completed.
			Assert.Equal(new[] { "", "HAS BEEN COMPLETED" }, school.Select(p => p.Page.DueText));
			Assert.Equal(new[] { "", "HAS BEEN COMPLETED" }, school.Select(p => p.Row.DueText));
			Assert.Equal("schedule_table_item_top_bg.png", File(school[0].Row.BackgroundImage));
			Assert.False(school[0].Page.IsDoctorAppointmentVisible);

			var pregnant = Load(NewProfile(AgeGroup.Adolescent, Today.AddYears(-17), true));
			Assert.Equal(new[] { "", "", "DUE NOW", "DUE: " + Date(21) }, pregnant.Select(p => p.Page.DueText));
			Assert.Equal(new[] { "", "", "DUE NOW", "DUE: " + Date(21) }, pregnant.Select(p => p.Row.DueText));
			// Only the pregnancy checkpoints carry the pregnancy due date.
			Assert.Equal(new[] { "", "" }, pregnant.Take(2).Select(p => p.Page.PregnancyText));
			Assert.StartsWith("DUE DATE: ", pregnant[3].Page.PregnancyText);
		});
	}
}
