/*
 * Sends app analytics to the Flurry AnalyticsApi: each Log method builds a new string-to-string
 * parameter dictionary from its arguments and passes it with an event name to
 * AnalyticsApi.LogEvent. Event names are the public static strings below. The PageViewEvents names
 * are not event names themselves but values sent under the PAGE key of the single PAGEVIEW event.
 * Profile events take their event name from the caller and add an age-group label produced by
 * getAgeGroup. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using Flurry.Analytics.Portable;

namespace ZenvaNo.SaveTheDate
{
    /// <summary>
    /// The API class for registering analytics events
    /// </summary>
    public static class Analytics
    {
        public static string PROFILE_MIGRATE = "PROFILE MIGRATE";
        public static string PROFILE_CREATE = "PROFILE CREATE";
        public static string PROFILE_DELETE = "PROFILE DELETE";
        public static string VACCINATION = "SCHEDULED VACCINATION";
        public static string NEWVACCINATION = "NEW VACCINATION";
        public static string PAGEVIEW = "PAGEVIEW";
        public static string SOUNDTRACK = "SOUNTRACK";

        /// <summary>
        /// Values for the page argument of LogPageViewEvent, so every screen logs the same PAGEVIEW
        /// event and differs only by this parameter.
        /// </summary>
        public static class PageViewEvents
        {
            public static string PROFILELIST_PAGEVIEW = "PROFILELIST_PAGEVIEW";
            public static string PROFILEDETAILS_PAGEVIEW = "PROFILEDETAILS_PAGEVIEW";
            public static string CREATEPROFILE_PAGEVIEW = "CREATEPROFILE_PAGEVIEW";
            public static string SOUNDTRACK_PAGEVIEW = "SOUNDTRACK_PAGEVIEW";
            public static string ABOUT_PAGEVIEW = "ABOUT_PAGEVIEW";
            public static string VACCINATION_PAGEVIEW = "VACCINATION_PAGEVIEW";
            public static string NEWVACCINATION_PAGEVIEW = "NEWVACCINATION_PAGEVIEW";
            public static string CONTACT_PAGEVIEW = "CONTACT_PAGEVIEW";
            public static string ABORIGINAL_INFO_PAGEVIEW = "ABORIGINAL_INFO_PAGEVIEW";
            public static string PREGNANT_INFO_PAGEVIEW = "PREGNANT_INFO_PAGEVIEW";
            public static string AGESELECTION_PAGEVIEW = "AGESELECTION_PAGEVIEW";
        }

        /// <summary>
        /// Maps the enum to the upper-case label sent under AGEGROUP; any value other than Child,
        /// Adolescent or Adult becomes "UNKNOWN" rather than throwing.
        /// </summary>
        private static string getAgeGroup(AgeGroup ageGroup)
        {
            switch (ageGroup)
            {
            case AgeGroup.Child:
                            return "CHILD";
                case AgeGroup.Adolescent:
                return "ADOLESCENT";
                case AgeGroup.Adult:
                return "ADULT";
                default:
                return "UNKNOWN";
            }
        }

        public static void LogNewVaccinationEvent(string vaccination)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("VACCINATION", vaccination);
            AnalyticsApi.LogEvent(NEWVACCINATION, eventParams);
        }
        public static void LogVaccinationEvent(AgeCheckpoint ageCheckPoint)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("NAME", ageCheckPoint.Name);
            // Only whether an appointment date is set is sent, as "True" or "False" from
            // bool.ToString(), never the date itself.
            eventParams.Add("APPOINTMENT MADE", ageCheckPoint.AppointmentDate.HasValue.ToString());
            eventParams.Add("ISCOMPLETE", ageCheckPoint.IsCompleted.ToString());
            AnalyticsApi.LogEvent(VACCINATION, eventParams);
        }
        public static void LogPlaySong(string songName)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("SONGNAME", songName);
            AnalyticsApi.LogEvent(SOUNDTRACK, eventParams);
        }
        public static void LogPageViewEvent(string page)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("PAGE", page);
            AnalyticsApi.LogEvent(PAGEVIEW, eventParams);
        }

        /// <summary>
        /// The event name comes from the caller, for example PROFILE_CREATE or PROFILE_DELETE,
        /// while the parameters describe the profile; the four keys are distinct, so Add never
        /// meets a duplicate.
        /// </summary>
        public static void LogProfilEvent(string _event, Profile _schedule)
        {
            Dictionary<string, string> eventParams = new Dictionary<string, string>();
            eventParams.Add("POSTCODE", _schedule.Postcode);
            eventParams.Add("ISABORIGINAL", _schedule.IsAboriginal.ToString());
            eventParams.Add("ISPREGNANT", _schedule.IsPregnant.ToString());
            eventParams.Add("AGEGROUP", getAgeGroup(_schedule.AgeGroup));
            AnalyticsApi.LogEvent(_event, eventParams);

        }

        /// <summary>
        /// Exceptions go straight to AnalyticsApi.LogError with no event name or parameter
        /// dictionary.
        /// </summary>
        public static void LogError(Exception error)
        {
            AnalyticsApi.LogError(error);
        }

    }
}
