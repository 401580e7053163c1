// Tests of the profiles (list, form, photo, doctor from contacts, delete), driven from the device
// as a user would, with what was stored read back from the profile database.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SkiaSharp;
using StandIn.Device;
using Xunit;
using ZenvaNo.SaveTheDate.Droid;

namespace ZenvaNo.SaveTheDate.Tests
{
	[Collection("Phone")]
	public class ProfileTests : IDisposable
	{
		readonly string _dir = Path.Combine(Path.GetTempPath(), "profiles-" + Guid.NewGuid().ToString("N"));
		Handset _phone;
		string _screen;

		public void Dispose()
		{
			try { Directory.Delete(_dir, true); } catch (IOException) { }
		}

		void Do(string command) => _screen = _phone.Command(command);

		/// <summary>The number of the k-th element whose line on the screen contains the text.</summary>
		string Number(string text, int k = 0)
		{
			var matches = Regex.Matches(_screen, @"\[(\d+)\][^\n]*" + Regex.Escape(text));
			Assert.True(matches.Count > k, "no " + text + " on the screen:\n" + _screen);
			return matches[k].Groups[1].Value;
		}

		void Tap(string text, int k = 0) => Do("tap " + Number(text, k));

		void Start(int? extra = null)
		{
			var first = _phone == null;
			_screen = (_phone = Launcher.Start(Path.Combine(_dir, "data"), Path.Combine(_dir, "drive"), extra)).Screen();
			if (first)
			{
				Tap("button Accept");
				Do("ok");
				Do("ok");
			}
			// Past the log-in prompt and the sign-in browser, without signing in.
			Do("ok");
			Do("cancel");
		}

		void OpenProfiles()
		{
			Tap("gesture area");
			Tap("Profile #ProfilesPullDownNav");
		}

		/// <summary>Fills a new profile's name and date of birth; the form stays open.</summary>
		void NewProfile(string ageGroupImage, string name, string dateOfBirth)
		{
			Tap("button Create a profile");
			Tap(ageGroupImage);
			Do("type " + Number("(Name (required))") + " " + name);
			Do("date " + Number("date ") + " " + dateOfBirth);
		}

		static async Task<Profile> Stored(string name) => (await new SQLiteDatabase().GetAll()).SingleOrDefault(p => p.Name == name);

		static string[] Names(Profile profile) => profile.AgeCheckpoints.Select(c => c.Name).ToArray();

		[Fact]
		public async Task CreateChildProfile()
		{
			Start();
			OpenProfiles();
			Assert.Contains("analytics PAGEVIEW PAGE=PROFILELIST_PAGEVIEW", _screen);
			Tap("button Create a profile");
			Tap("(child_profile.png)");
			Tap("button Save");
			Assert.Contains("label Please enter a name", _screen);
			Assert.Contains("label Please choose the date of birth", _screen);
			Assert.Empty(await new SQLiteDatabase().GetAll());

			Do("type " + Number("(Name (required))") + " Sam");
			Do("date " + Number("date ") + " 2025-03-01");
			Do("type " + Number("(Postcode)") + " 2000");
			Tap("switch off");
			Tap("button Save");
			Assert.Contains("[device] analytics PROFILE CREATE POSTCODE=2000, ISABORIGINAL=True, ISPREGNANT=False, AGEGROUP=CHILD", _screen);
			Assert.Contains("[device] adjust event ADJUST_EVENT_TOKEN_CREATE_PROFILE", _screen);

			var sam = await Stored("Sam");
			Assert.Equal(new DateTime(2025, 3, 1), sam.DateOfBirth);
			Assert.True(sam.IsAboriginal);
			Assert.Equal(ApplicationBag.GetAgeCheckPoints(AgeGroup.Child).Select(c => c.Name), Names(sam));
			Assert.Equal(new[] { true, false, false, false, false, false, false }, sam.AgeCheckpoints.Select(c => c.IsFirst));
			Assert.True(sam.AgeCheckpoints.Last().IsLast);
			// Own copies: the schedule's checkpoints were not stored themselves.
			Assert.All(ApplicationBag.GetAgeCheckPoints(AgeGroup.Child), c => Assert.Equal(0, c.Id));

			Tap("button Back");
			Assert.Contains("tap: child_default_thumb.png Sam CHILD", _screen);

			// A reminder's profile id opens that profile's details on the next start.
			Start(sam.Id);
			Assert.Contains("button Back", _screen);
			Assert.Contains("button Edit", _screen);
		}

		[Fact]
		public async Task PregnantAdultAndAdolescentGetTheirOwnCheckpoints()
		{
			Start();
			OpenProfiles();
			NewProfile("(adult_profile.png)", "Ann", "1995-05-05");
			Tap("switch off", 1);
			Tap("button Save");
			Assert.Contains("label Please choose the due date", _screen);
			Assert.Null(await Stored("Ann"));
			Do("date " + Number("date ", 1) + " 2027-03-01");
			Tap("button Save");
			Assert.Equal(new[] { "Influenza", "Whooping cough" }, Names(await Stored("Ann")));

			Tap("button Back");
			NewProfile("(ado_profile.png)", "Bob", "2012-01-01");
			Tap("button Save");
			var bob = await Stored("Bob");
			Assert.Equal(new[] { "Year 7", "Year 10" }, Names(bob));

			// Recorded before the edit: it stays when the pregnancy adds its checkpoints.
			bob.AgeCheckpoints[0].CompletedDate = new DateTime(2024, 2, 1);
			await new SQLiteDatabase().Save(bob, false);
			Tap("button Edit");
			Tap("switch off", 1);
			Do("date " + Number("date ", 1) + " 2027-03-01");
			Tap("button Save");
			Assert.Contains("[device] adjust event ADJUST_EVENT_TOKEN_SAVE_PROFILE", _screen);
			bob = await Stored("Bob");
			// A pregnant adolescent follows the adolescent schedule and the pregnancy one.
			Assert.Equal(new[] { "Year 7", "Year 10", "Influenza", "Whooping cough" }, Names(bob));
			Assert.Equal(new DateTime(2024, 2, 1), bob.AgeCheckpoints[0].CompletedDate);
			Assert.True(bob.AgeCheckpoints[3].IsLast && !bob.AgeCheckpoints[1].IsLast);
		}

		[Fact]
		public async Task EditNameAndPhoto()
		{
			Directory.CreateDirectory(_dir);
			string Photo(string name, int width, int height)
			{
				using (var bitmap = new SKBitmap(width, height))
				{
					bitmap.Erase(SKColors.Red);
					File.WriteAllBytes(Path.Combine(_dir, name), SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray());
				}
				return Path.Combine(_dir, name);
			}
			var photo = Photo("photo.png", 40, 20);
			Start();
			OpenProfiles();
			NewProfile("(child_profile.png)", "Sam", "2025-03-01");
			Tap("button Save");
			var sam = await Stored("Sam");
			sam.AgeCheckpoints[0].AppointmentDate = new DateTime(2025, 3, 2);
			sam.AgeCheckpoints[0].Notes = "at the clinic";
			await new SQLiteDatabase().Save(sam, false);

			Tap("button Edit");
			Assert.Contains("entry \"Sam\"", _screen);
			Do("type " + Number("(Name (required))") + " Samuel");
			// A photo already square and of the stored size is kept as it is.
			Tap("button Choose photo");
			Do("photo " + Photo("square.png", 300, 300));
			Assert.DoesNotContain("app error", _screen);
			Tap("button Choose photo");
			Assert.Contains("-- photo: gallery: pick a photo", _screen);
			Do("photo " + photo);
			Assert.Contains("image StreamImageSource", _screen);
			// Backing out of the camera keeps the photo.
			Tap("button Take photo");
			Do("cancel");
			Assert.DoesNotContain("app error", _screen);
			Assert.Contains("image StreamImageSource", _screen);
			Tap("button Save");

			var samuel = await Stored("Samuel");
			using (var stored = SKBitmap.Decode(samuel.PhotoData))
				Assert.Equal((300, 300), (stored.Width, stored.Height));
			Assert.Equal("at the clinic", samuel.AgeCheckpoints[0].Notes);
			Assert.Equal(new DateTime(2025, 3, 2), samuel.AgeCheckpoints[0].AppointmentDate);
			Tap("button Back");
			Assert.Contains("tap: StreamImageSource Samuel CHILD", _screen);
		}

		[Fact]
		public async Task DoctorFromContacts()
		{
			Start();
			File.WriteAllText(Path.Combine(_dir, "data", "contacts.json"), "[{\"DisplayName\": \"Dr Lee\", \"Phones\": [{\"Number\": \"02 9999 0000\"}]}," +
				"{\"DisplayName\": \"Aunt May\", \"Phones\": []}, {\"DisplayName\": \"Clinic\", \"Phones\": [{\"Number\": \"02 8888 1111\"}, {\"Number\": \"0400\"}]}]");
			OpenProfiles();
			NewProfile("(child_profile.png)", "Sam", "2025-03-01");
			Tap("button Choose doctor from contacts");
			// Only contacts with a number, by name, each with its first number.
			Assert.Contains("== NavigationPage\nlist\n[1] row: Clinic 02 8888 1111\n[2] row: Dr Lee 02 9999 0000\n", _screen);
			Assert.Contains("analytics PAGEVIEW PAGE=CONTACT_PAGEVIEW", _screen);
			Tap("row: Dr Lee");
			Assert.Contains("entry \"Dr Lee\" (Doctor's name)", _screen);
			Assert.Contains("entry \"02 9999 0000\" (Doctor's phone number)", _screen);
			Tap("button Save");
			var sam = await Stored("Sam");
			Assert.Equal(("Dr Lee", "02 9999 0000"), (sam.DoctorName, sam.DoctorPhoneNumber));
		}

		[Fact]
		public async Task DeleteInEditModeLastsAfterRestart()
		{
			Start();
			OpenProfiles();
			NewProfile("(child_profile.png)", "Sam", "2025-03-01");
			Tap("button Save");
			Tap("button Back");
			Assert.DoesNotContain("button Delete", _screen);
			Tap("button Edit");
			NewProfile("(child_profile.png)", "Bob", "2024-03-01");
			Tap("button Save");
			// Bob's details left by their tab, not by Back: the list shows, still editing, each row with its Delete.
			Tap("Profile #ScheduleButton");
			Assert.Contains("button Create a profile", _screen);
			Assert.Equal(2, Regex.Matches(_screen, "button Delete").Count);
			Tap("button Delete");
			Assert.DoesNotContain("Bob", _screen);
			Tap("button Done");
			// The kept details page of deleted Bob hears of Sam's save and does not fail on it.
			Tap("Sam CHILD");
			Tap("button Edit");
			Tap("button Save");
			Assert.DoesNotContain("app error", _screen);
			Assert.Contains("label SAM'S", _screen);

			Tap("button Back");
			Tap("button Edit");
			Tap("button Delete");
			Assert.DoesNotContain("Sam", _screen);
			// With no profile left, edit mode ends and the Edit button goes.
			Assert.DoesNotContain("button Edit", _screen);
			Assert.Contains("[device] analytics PROFILE DELETE", _screen);

			Start();
			OpenProfiles();
			Assert.DoesNotContain("Sam", _screen);
			Assert.Empty(await new SQLiteDatabase().GetAll());
		}

		/// <summary>EXIF orientation 6 (turned 90 degrees) and 3 (180) map to ImageResizer's 1 and 2; none to 0.</summary>
		[Fact]
		public void ExifOrientationMapsToTheResizersTurns()
		{
			Directory.CreateDirectory(_dir);
			byte[] jpeg;
			using (var bitmap = new SKBitmap(4, 2))
				jpeg = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
			string Photo(int orientation)
			{
				var exif = new byte[] { 0xFF, 0xE1, 0, 34, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0, (byte)'M', (byte)'M', 0, 42, 0, 0, 0, 8,
					0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0 };
				var path = Path.Combine(_dir, orientation + ".jpg");
				File.WriteAllBytes(path, jpeg.Take(2).Concat(exif).Concat(jpeg.Skip(2)).ToArray());
				return path;
			}
			var exifManager = new ExifManager();
			Assert.Equal(1, exifManager.GetOrientation(Photo(6)));
			Assert.Equal(2, exifManager.GetOrientation(Photo(3)));
			Assert.Equal(0, exifManager.GetOrientation(Photo(1)));
		}
	}
}
