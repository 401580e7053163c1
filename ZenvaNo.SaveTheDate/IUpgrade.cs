/*
 * Platform hooks used during upgrade: old profiles, version numbers, table checks, the database
 * path and copy, and toasts.
 */
using System.Collections.Generic;

namespace ZenvaNo.SaveTheDate
{
    public interface IUpgrade
    {
        List<Profile> GetOldData();
        List<int> GetVersions();
        bool ScheduleTableExists();
        bool ImmunisationTableExists();
        string GetDatabasePath();
        void CreateToast(string msg);
        void CopyDatabaseToStorage();
    }
}
