/*
 * SQLite repository that stores profiles with their age checkpoints and vaccinations in three
 * tables, linking child rows to a profile through ReferenceId. The parameterless constructor opens
 * ProfileDatabase.db3 in the app's document folder, stamps the schema version and creates any
 * missing tables, while the named constructor only opens a connection. Save, GetProfile, GetAll
 * and Delete each run under one static lock shared by every instance, and load or rewrite a
 * profile together with all its child rows. Also holds the Profile entity, a JSON contract
 * resolver that undoes attribute settings, and two date-result event argument types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using PCLStorage;

namespace ZenvaNo.SaveTheDate
{
	public class SQLiteDatabase : IRepository
	{
		public SQLiteConnection Database; //Access for unit testing
		public SQLiteDatabase()
		{
			Database = new SQLiteConnection(this.GetSQLiteFile(), storeDateTimeAsTicks: true);
			Database.Execute("PRAGMA user_version = " + CURRENT_VERSION);

			// The existence checks and table creation run synchronously inside the constructor;
			// .Result waits on each check.
			if (!ProfileTableExists().Result) {
				CreateProfileTable();
			}

			if (!AgeCheckpointTableExists().Result)
				CreateAgeCheckpointTable();
			if (!VaccinationTableExists().Result)
				CreateVaccinationTable();
		}
			
		/// <summary>
		/// Opens the named file in the same document folder but neither sets user_version nor
		/// creates tables, so callers must create the tables before saving.
		/// </summary>
		public SQLiteDatabase (string name)
		{
			var documentFolder = GetDocumentFolder();
			var databasePath = System.IO.Path.Combine(documentFolder.Path, name);

			Database = new SQLiteConnection (databasePath, storeDateTimeAsTicks: true);
		}

		int CURRENT_VERSION = 1;

		String GetSQLiteFile(){
			string fileName = "ProfileDatabase.db3";
			var folder = GetDocumentFolder();
			return System.IO.Path.Combine(folder.Path, fileName);
		}

		/// <summary>
		/// On iOS the root moves from local storage to the sibling Documents folder, and both
		/// constructors place their database there.
		/// </summary>
		IFolder GetDocumentFolder(){
			var folder = FileSystem.Current.LocalStorage;

			if (Xamarin.Forms.Device.OS == Xamarin.Forms.TargetPlatform.iOS)
				folder = folder.GetFolderAsync ("../Documents").Result;

			return folder;
		}

		/// <summary>
		/// Creates the Profile table from the class's mapped properties; the body is synchronous
		/// and the returned Task is already complete.
		/// </summary>
		public async Task CreateProfileTable()
		{
			Database.CreateTable<Profile>();
		}

		public async Task CreateAgeCheckpointTable()
		{
			Database.CreateTable<AgeCheckpoint>();
		}

		public async Task CreateVaccinationTable()
		{
			Database.CreateTable<Vaccination>();
		}

		public async Task<bool> ProfileTableExists() {
			// Counts sqlite_master rows named 'Profile'; the scalar is read as text, so a null
			// result or "0" gives false and "1" gives true.
			var count = Database.CreateCommand("SELECT count(*) FROM sqlite_master WHERE name='Profile'", typeof(Profile).Name).ExecuteScalar<string>();

			if (count != null && Int32.Parse(count) != 0) {
				return true;
			}
			return false;
		} 

		public async Task<bool> AgeCheckpointTableExists() {
			var count = Database.CreateCommand("SELECT count(*) FROM sqlite_master WHERE name='AgeCheckpoint'", typeof(AgeCheckpoint).Name).ExecuteScalar<string>();

			if (count != null && Int32.Parse(count) != 0) {
				return true;
			}
			return false;
		} 

		public async Task<bool> VaccinationTableExists() {
			var count = Database.CreateCommand("SELECT count(*) FROM sqlite_master WHERE name='Vaccination'", typeof(Vaccination).Name).ExecuteScalar<string>();

			if (count != null && Int32.Parse(count) != 0) {
				return true;
			}
			return false;
		} 

		/// <summary>
		/// Ids decide the path: a nonzero Id updates the row and replaces every checkpoint and
		/// vaccination with that ReferenceId by deleting them and reinserting the in-memory lists,
		/// so child rows get new Ids on each save.
		/// </summary>
		public async Task Save(Profile profile, bool upload = true)
		{
			lock (Locker)
			{
				if (profile.Id != 0)
				{
					Database.Update (profile);
					//old way of saving checkpoints which involved deleting and recreating each record
					foreach (var item in from c in Database.Table<AgeCheckpoint>() where c.ReferenceId == profile.Id select c) {
						Database.Delete<AgeCheckpoint> (item.Id);
					}
					foreach (var item in profile.AgeCheckpoints)
					{
						item.ReferenceId = profile.Id;
						Database.Insert (item);
					}
					//End checkpoints save routine
					//old way of saving vaccinations which involved deleting and recreating each record
					foreach (var item in from c in Database.Table<Vaccination>() where c.ReferenceId == profile.Id select c) {
						Database.Delete<Vaccination> (item.Id);
					}
					foreach (var item in profile.Vaccinations)
					{
						item.ReferenceId = profile.Id;
						Database.Insert (item);
					}	
				}
				else
				{
					// Insert writes the generated autoincrement key back into profile.Id, which
					// the child loops below read as their ReferenceId.
					Database.Insert(profile);
					foreach (var item in profile.AgeCheckpoints)
					{
						item.ReferenceId = profile.Id;
						Database.Insert(item);
					}
					foreach (var item in profile.Vaccinations)
					{
						item.ReferenceId = profile.Id;
						Database.Insert(item);
					}
				}
				// Upload runs inside the lock, and only on Android with a logged-in user or on iOS
				// with a non-empty iCloud URL.
				if (upload)
				{
					if ((Xamarin.Forms.Device.RuntimePlatform == "Android" && App.LoggedUser != null) ||
						(Xamarin.Forms.Device.RuntimePlatform == "iOS" && !String.IsNullOrEmpty(App.iCloudUrl))) {
						Xamarin.Forms.DependencyService.Get<Service.ICloudService>().Upload();
					}
				}
			}

		}

		public async Task<Profile> GetProfile(int id)
		{
			lock (Locker)
			{
				// FirstOrDefault yields null when no profile has this id.
				var profile = Database.Table<Profile>().FirstOrDefault<Profile>(x => x.Id == id);
				foreach (var c in from i in Database.Table<AgeCheckpoint>() where i.ReferenceId == id select i) {
					profile.AddCheckpoint (c);
				}
				foreach (var c in from i in Database.Table<Vaccination>() where i.ReferenceId == id select i) {
					profile.Vaccinations.Add(c);
				}
				return profile;
			}
		}

		/// <summary>
		/// Builds the list as children, then adolescents, then adults, each sorted by name;
		/// profiles in any other age group are left out. Vaccinations here are ordered by date,
		/// which GetProfile does not do.
		/// </summary>
		public async Task<IEnumerable<Profile>> GetAll()
		{
			lock (Locker)
			{
				var items = new List<Profile>();
				items.AddRange(Database.Table<Profile>().Where(i => i.AgeGroup == AgeGroup.Child).OrderBy(i => i.Name).ToList());
				items.AddRange(Database.Table<Profile>().Where(i => i.AgeGroup == AgeGroup.Adolescent).OrderBy(i => i.Name).ToList());
				items.AddRange(Database.Table<Profile>().Where(i => i.AgeGroup == AgeGroup.Adult).OrderBy(i => i.Name).ToList());
				foreach (var item in  items)
				{
					foreach (var c in from i in Database.Table<AgeCheckpoint>() where i.ReferenceId == item.Id select i) {
						item.AddCheckpoint (c);
					}
					foreach (var c in from i in Database.Table<Vaccination>() where i.ReferenceId == item.Id orderby i.VaccinationDate select i) {
						item.Vaccinations.Add(c);
					}
				}

				return items;
			}
		}

		public async Task Delete(int id)
		{
			// An await cannot appear inside a lock block, so the profile is read first; GetProfile
			// takes the same lock itself.
			var profile = await GetProfile(id);

			lock (Locker)
			{
				// Logs the analytics event before any rows are removed, while the loaded profile
				// is still complete.
				Analytics.LogProfilEvent(Analytics.PROFILE_DELETE, profile);
				Database.Delete<Profile>(id);
				foreach (var item in from c in Database.Table<AgeCheckpoint>() where c.ReferenceId == id select c) {
					Database.Delete<AgeCheckpoint> (item.Id);
				}
				foreach (var item in from c in Database.Table<Vaccination>() where c.ReferenceId == id select c) {
					Database.Delete<Vaccination> (item.Id);
				}
			}
		}

		/// <summary>
		/// Static, so all SQLiteDatabase instances serialize their reads and writes on this one
		/// object.
		/// </summary>
		static readonly object Locker = new object();

	}

	/// <summary>
	/// Row mapped to the Profile table; the checkpoint and vaccination lists are public fields that
	/// SQLiteDatabase fills from and saves to their own tables keyed by ReferenceId.
	/// </summary>
	public class Profile
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public String Name { get; set; }

		public DateTime DateOfBirth { get; set; }

		public string Postcode { get; set; }

		public bool IsAboriginal { get; set; }

		/// <summary>
		/// Keeps the photo bytes out of JSON unless the serializer uses
		/// IgnoreJsonAttributesResolver.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		public byte[] PhotoData { get; set; }

		public AgeGroup AgeGroup { get; set; }
		public bool IsPregnant { get; set; }
		public DateTime? PregnantDueDate { get; set; }

		public string DoctorName { get; set; }

		public string DoctorPhoneNumber { get; set; }

		public void AddCheckpoint(AgeCheckpoint checkpoint) {
			this.AgeCheckpoints.Add (checkpoint);
		}

		public List<AgeCheckpoint> AgeCheckpoints = new List<AgeCheckpoint>();

		public List<Vaccination> Vaccinations = new List<Vaccination>();

		public string VaccinationNotes { get; set; }

		public Profile()
		{
			
		}
	}
	/// <summary>
	/// Resets each property so ignore markers and converters no longer apply and the JSON name is
	/// the member name, so PhotoData is serialized as well.
	/// </summary>
	public class IgnoreJsonAttributesResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
	{
		protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, Newtonsoft.Json.MemberSerialization memberSerialization)
		{
			var list = base.CreateProperties(type, memberSerialization);
			foreach (var prop in list)
			{
				prop.Ignored = false;
				prop.Converter = null;
				prop.PropertyName = prop.UnderlyingName;
			}
			return list;
		}
	}

	/// <summary>
	/// Dialog event arguments.
	/// </summary>
	public class DialogEventArgs : EventArgs
	{
		public DateTime Result { get; set; }
	}

	/// <summary>
	/// Custom Dialog event handler.
	/// </summary>
	public class DialogEventHandler : EventArgs
	{
		public DateTime Result { get; set; }

	}

}
