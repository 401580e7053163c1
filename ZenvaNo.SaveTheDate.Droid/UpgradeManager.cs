using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Widget;
using PCLStorage;
using SQLite;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;
using ZenvaNo.SaveTheDate.Helpers;

[assembly: Dependency(typeof(UpgradeManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    /// <summary>
    /// Reads the previous version's database (immunisation.db in the app's storage folder): one
    /// schedule_table row per child, and immunisation_table_new rows whose immunisation_id is that
    /// row's id, one per checkpoint. Its dob is Java epoch milliseconds; its dates are text as
    /// "dd/MM/yyyy" or "dd/MM/yyyy HH:mm"; vacc_json has no place in the new profile and is left.
    /// </summary>
    public class UpgradeManager : IUpgrade
    {
        const string OldDatabaseName = "immunisation.db";

        static readonly string[] DateFormats = { "d/M/yyyy", "d/M/yyyy H:mm" };

        /// <summary>
        /// Index 0 and 1 say whether the old tables are there; index 2 is 1 when they hold
        /// profiles not yet moved. A move counts as done once UpgradeService has set
        /// Settings.UpgradeSuccessful, so a later start moves nothing again.
        /// </summary>
        public List<int> GetVersions()
        {
            var schedule = ScheduleTableExists();
            var immunisation = ImmunisationTableExists();
            var move = schedule && immunisation && !Settings.UpgradeSuccessful;
            if (move)
            {
                using (var db = Open())
                {
                    move = db.Table<schedule_table>().Count() > 0;
                }
            }
            return new List<int> { schedule ? 1 : 0, immunisation ? 1 : 0, move ? 1 : 0 };
        }

        /// <summary>
        /// Keeps a copy of the old database, then turns each child of it into a child's profile.
        /// </summary>
        public List<Profile> GetOldData()
        {
            CopyDatabaseToStorage();

            var profiles = new List<Profile>();
            using (var db = Open())
            {
                foreach (var row in db.Table<schedule_table>().OrderBy(r => r.id))
                {
                    row.immunisationList = db.Table<immunisation_table_new>().Where(i => i.immunisation_id == row.id).OrderBy(i => i.id).ToList();
                    profiles.Add(ToProfile(row));
                }
            }

            CreateToast("Moving " + profiles.Count + " profiles from the previous version");
            return profiles;
        }

        Profile ToProfile(schedule_table row)
        {
            var profile = new Profile
            {
                Name = row.name,
                DateOfBirth = DateTimeOffset.FromUnixTimeMilliseconds(row.dob).LocalDateTime,
                IsAboriginal = row.aboriginal == 1,
                Postcode = row.postcode.ToString(),
                DoctorName = row.doc_name,
                DoctorPhoneNumber = row.doc_phone_number,
                AgeGroup = AgeGroup.Child
            };
            var list = row.immunisationList;
            for (var i = 0; i < list.Count; i++)
            {
                var item = list[i];
                profile.AddCheckpoint(new AgeCheckpoint
                {
                    CheckpointId = i + 1,
                    Name = item.name,
                    Label = item.label,
                    DueSinceBirthInDays = item.days_since_birth,
                    DueSinceBirthInMonths = item.months_since_birth,
                    LeniencyInDays = item.leniency_days,
                    LeniencyInMonths = item.leniency_months,
                    About = item.about_information,
                    PreventionAgainst = item.prev_against_info,
                    CompletedDate = item.completed == 1 ? ParseDate(item.completed_date) : (DateTime?)null,
                    AppointmentDate = item.doc_appt == 1 ? ParseDate(item.doc_appt_date) : (DateTime?)null,
                    Notes = item.notes,
                    IsFirst = i == 0,
                    IsLast = i == list.Count - 1
                });
            }
            return profile;
        }

        static DateTime ParseDate(string text)
        {
            return DateTime.ParseExact(text, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// Opens the old database through the new store's plain file overload.
        /// </summary>
        SQLiteConnection Open()
        {
            return new SQLiteDatabase(OldDatabaseName).Database;
        }

        public bool ScheduleTableExists()
        {
            return TableExists("schedule_table");
        }

        public bool ImmunisationTableExists()
        {
            return TableExists("immunisation_table_new");
        }

        /// <summary>
        /// A missing file is not opened, since opening would create it empty.
        /// </summary>
        bool TableExists(string name)
        {
            if (!File.Exists(GetDatabasePath()))
                return false;
            using (var db = Open())
            {
                return db.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = ?", name) != 0;
            }
        }

        public string GetDatabasePath()
        {
            return Path.Combine(FileSystem.Current.LocalStorage.Path, OldDatabaseName);
        }

        public void CreateToast(string msg)
        {
            Toast.MakeText(Forms.Context, msg, ToastLength.Long).Show();
        }

        /// <summary>
        /// Copies the old database to backup/immunisation.db in the app's storage folder.
        /// </summary>
        public void CopyDatabaseToStorage()
        {
            var folder = Path.Combine(FileSystem.Current.LocalStorage.Path, "backup");
            Directory.CreateDirectory(folder);
            File.Copy(GetDatabasePath(), Path.Combine(folder, OldDatabaseName), true);
        }
    }
}
