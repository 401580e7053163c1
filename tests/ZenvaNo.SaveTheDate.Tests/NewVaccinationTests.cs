// Tests of the hand-recorded vaccines (NewVaccinationPage): added, checked, sorted by date, deleted
// while editing and notes saved, on the device stand-in with the app started as on a phone.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandIn.Device;
using Xamarin.Forms;
using Xunit;
using Phone = StandIn.Phone;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class NewVaccinationTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "new-vacc-" + Guid.NewGuid().ToString("N"));
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>The number of the first element whose line on the screen contains the text.</summary>
		string N(string text) => Regex.Match(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text)).Groups[1].Value;

		/// <summary>Starts the app past the disclaimer (first start) and the sign-in, and opens the profile's recorded vaccines.</summary>
		void Open(bool firstStart = false)
		{
			_screen = (_phone = Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"))).Screen();
			if (firstStart)
			{
				Do("tap " + N("button Accept"));
				Do("ok");
				Do("ok");
				var sam = new Profile { Name = "Sam", AgeGroup = AgeGroup.Child, DateOfBirth = new DateTime(2020, 1, 1) };
				new SQLiteDatabase().Save(sam, false).Wait();
			}
			Do("ok");
			Do("cancel");
			var profile = new SQLiteDatabase().GetAll().Result.Single();
			Phone.Ui.Invoke(() => ((ChromePage)Application.Current.MainPage).NavigateTo<NewVaccinationPageModel>(profile));
			Do("screen");
		}

		void Add(string name, string date)
		{
			Do("type " + N("#NameEntry") + " " + name);
			Do("date " + N("#DateEntry") + " " + date);
			Do("tap " + N("button Add vaccine"));
		}

		static Profile Stored() => new SQLiteDatabase().GetAll().Result.Single();

		[Fact]
		public void AddedVaccinesAreSortedByDateAndKept()
		{
			Open(true);
			Assert.Contains("[device] analytics PAGEVIEW PAGE=NEWVACCINATION_PAGEVIEW", _screen);
			Add("Flu", "2024-05-01");
			Add("Travel", "2024-03-01");
			Assert.Contains("[device] analytics NEW VACCINATION VACCINATION=Travel", _screen);
			const string rows = "image profile_list_backing.png\nlabel Travel\nlabel Mar 01, 2024\nimage profile_list_backing.png\nlabel Flu\nlabel May 01, 2024\n";
			Assert.Matches(rows, _screen);
			// The fields are emptied for the next one.
			Assert.Contains("entry \"\" (Vaccine name (required))", _screen);
			Assert.Contains("label Vaccination date (required)", _screen);

			Open();
			Assert.Matches(rows, _screen);
		}

		[Fact]
		public void EmptyNameOrNoDateMarksTheFieldAndAddsNothing()
		{
			Open(true);
			Do("type " + N("#NameEntry") + " Flu");
			Do("tap " + N("button Add vaccine"));
			Assert.Matches("#DateEntry\nlabel Vaccination date \\(required\\)\nimage circle_button_error.png\n", _screen);
			Assert.Single(Regex.Matches(_screen, "circle_button_error"));

			// A date clears its mark; an emptied name is marked on the next try.
			Do("date " + N("#DateEntry") + " 2024-05-01");
			Do("type " + N("#NameEntry") + " ");
			Assert.DoesNotContain("circle_button_error", _screen);
			Do("tap " + N("button Add vaccine"));
			Assert.Matches("#NameEntry\nimage circle_button_error.png\n", _screen);
			Assert.Single(Regex.Matches(_screen, "circle_button_error"));
			Assert.DoesNotContain("profile_list_backing", _screen);
			Assert.Empty(Stored().Vaccinations);
		}

		/// <summary>Opens the date picker as its renderer does when tapped on a phone.</summary>
		void OpenDatePicker() => Phone.Ui.Invoke(() =>
		{
			var chrome = (ChromePage)Application.Current.MainPage;
			var page = new[] { "ViewContainer1", "ViewContainer2" }.Select(n => chrome.FindByName<ContentView>(n).Content).OfType<NewVaccinationPage>().Single();
			var picker = page.FindByName<DatePicker>("DateEntry");
			((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
			((IElementController)picker).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
		});

		[Fact]
		public void OpenedDatePickerTakesTodayOnlyWhenThereIsNoDate()
		{
			Open(true);
			Assert.Contains("date 1900-01-01 #DateEntry", _screen);
			OpenDatePicker();
			Do("screen");
			Assert.Contains("date " + DateTime.Today.ToString("yyyy-MM-dd") + " #DateEntry", _screen);
			Assert.DoesNotContain("label Vaccination date (required)", _screen);

			Do("date " + N("#DateEntry") + " 2024-05-01");
			OpenDatePicker();
			Do("type " + N("#NameEntry") + " Flu");
			Do("tap " + N("button Add vaccine"));
			Assert.Contains("label May 01, 2024", _screen);
		}

		[Fact]
		public void EditDeletesRowsUntilNoneAreLeft()
		{
			Open(true);
			Add("Flu", "2024-05-01");
			Add("Travel", "2024-03-01");
			Do("tap " + N("button Edit"));
			Assert.Contains("button Done", _screen);
			Assert.DoesNotContain("button Back", _screen);
			Do("tap " + N("tap: schedule_listing_delete_icon.png"));
			Assert.DoesNotContain("Travel", _screen);
			Assert.Equal(new[] { "Flu" }, Stored().Vaccinations.Select(v => v.VaccinationName));
			Do("tap " + N("button Done"));
			Assert.DoesNotContain("schedule_listing_delete_icon", _screen);
			// With the last one deleted, one added afterwards brings Edit back.
			Do("tap " + N("button Edit"));
			Do("tap " + N("tap: schedule_listing_delete_icon.png"));
			Add("Polio", "2024-06-01");
			Assert.Contains("button Edit", _screen);

			Open();
			Assert.DoesNotContain("Travel", _screen);
			Assert.DoesNotContain("Flu", _screen);
			Do("tap " + N("button Edit"));
			Do("tap " + N("tap: schedule_listing_delete_icon.png"));
			// The last one gone, editing ends: Back returns and the right button is empty.
			Assert.DoesNotContain("profile_list_backing", _screen);
			Assert.Contains("button Back", _screen);
			Assert.Contains("button #TopBarRightButton", _screen);
			Assert.Empty(Stored().Vaccinations);
		}

		[Fact]
		public void NotesAreSavedAndKept()
		{
			Open(true);
			Do("type " + N("editor") + " Next flu shot in April");
			Do("tap " + N("button Save notes"));
			Assert.Contains("button Saved", _screen);
			Do("wait 1");
			Assert.Contains("button Save notes", _screen);
			Assert.Equal("Next flu shot in April", Stored().VaccinationNotes);

			Open();
			Assert.Contains("editor \"Next flu shot in April\"", _screen);
		}
	}
}
