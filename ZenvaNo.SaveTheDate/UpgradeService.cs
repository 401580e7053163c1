/*
 * Moves profiles from an older database into the SQLite repository on Android or iOS, then sets up
 * their local notifications. The platform IUpgrade service supplies version numbers and old
 * profiles. Each profile is saved with Id zero and logged to analytics, then every stored profile
 * is reloaded and passed to NotifyService.Ensure. Success sets Settings.UpgradeSuccessful, while
 * any exception inside the try block is logged and swallowed.
 */
using ZenvaNo.SaveTheDate.Helpers;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public static class UpgradeService
    {
        /// <summary>
        /// Returns void, so callers cannot await it or observe when it completes.
        /// </summary>
        public static async void Upgrade()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                // Android checks the third entry, so the list needs at least three items; for
                // example [3, 0, 1] migrates and [3, 0, 2] does not.
                var version = new List<int>(DependencyService.Get<IUpgrade>().GetVersions());

                if (version[2] == 1)
                {
                    try
                    {
                        List<Profile> profiles = DependencyService.Get<IUpgrade>().GetOldData();
                        IRepository database = new SQLiteDatabase();

                        foreach (var profile in profiles)
                        {
                            profile.Id = 0;
                            database.Save(profile);
                            Analytics.LogProfilEvent(Analytics.PROFILE_MIGRATE, profile);
                        }

                        // Reloads every stored profile, not only those just migrated.
                        var v3Profiles = new List<Profile>(await database.GetAll());

                        //Create local notifications
                        foreach (Profile profile in v3Profiles)
                        {
                            NotifyService.Ensure(profile);
                        }

                        // Reached only when no step above threw.
                        Settings.UpgradeSuccessful = true;
                    }
                    catch (System.Exception e)
                    {
                        // UpgradeSuccessful stays unchanged on failure.
                        Analytics.LogError(e);
                    }
                }
            }
            else if (Device.OS == TargetPlatform.iOS)
            {
                var version = new List<int>(DependencyService.Get<IUpgrade>().GetVersions());

                // iOS checks the first entry and guards against an empty list: [2, 5] migrates,
                // while [] or [3] does not.
                if ((version.Count != 0) && version[0] == 2)
                {
                    try
                    {
                        var profiles = new List<Profile>(DependencyService.Get<IUpgrade>().GetOldData());
                        IRepository database = new SQLiteDatabase();

                        foreach (var profile in profiles)
                        {
                            profile.Id = 0;
                            database.Save(profile);
                            Analytics.LogProfilEvent(Analytics.PROFILE_MIGRATE, profile);
                        }

                        var v3Profiles = new List<Profile>(await database.GetAll());

                        //Create local notifications
                        foreach (Profile profile in v3Profiles)
                        {
                            NotifyService.Ensure(profile);
                        }

                        Settings.UpgradeSuccessful = true;
                    }
                    catch (System.Exception e)
                    {
                        Analytics.LogError(e);
                    }
                }
            }
        }
    }
}
