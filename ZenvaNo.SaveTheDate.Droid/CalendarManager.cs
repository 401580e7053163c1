/*
 * Builds an event title from a user and vaccine name, then adds, finds or removes that event in
 * the device calendar. CreateEvent opens the calendar app's insert screen through an intent.
 * CreateEventAuto writes the event directly through the content resolver and adds a one-day
 * reminder. Event IDs are kept in Helpers.Settings under the title: AddEvent and QueryEventExists
 * store them, and DeleteEvent reads one back and then overwrites it with "empty". Every path goes
 * through AndroidUtils.Context, which has to be set first; without it the calls fail and the
 * failure is caught.
 */
using System;
using Android.Content;
using Android.Provider;
using Xamarin.Forms;
using Java.Util;

[assembly: Dependency(typeof(ZenvaNo.SaveTheDate.Droid.CalendarManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class CalendarManager : ICalenderManager
    {
        public CalendarManager()
        {
        }

        private const int PROJECTION_ID_INDEX = 0;

        /// <summary>
        /// Columns read from calendar instance rows; only the event ID at PROJECTION_ID_INDEX is
        /// used.
        /// </summary>
        private static string[] INSTANCE_PROJECTION = new string[] {
            CalendarContract.Instances.InterfaceConsts.EventId,      // 0
            CalendarContract.Instances.InterfaceConsts.Begin,         // 1
            CalendarContract.Instances.InterfaceConsts.Title          // 2
        };
        public void CreateEvent(string UserName, string VaccineName, DateTime AppointmentDate)
        {

            // For example, "ana" and "Polio" give "ANA's Polio Vaccination". The same format is
            // built in each public method because the title is both the Settings key and the query
            // filter, so they must match exactly.
            string title = UserName.ToUpper() + "'s " + VaccineName + " Vaccination";

            InsertEvent(AppointmentDate, title);
        }

        public void CreateEventAuto(string UserName, string VaccineName, DateTime AppointmentDate)
        {

            string title = UserName.ToUpper() + "'s " + VaccineName + " Vaccination";

            AddEvent(AppointmentDate, title);
        }

        public void RemoveEvent(string UserName, string VaccineName, DateTime AppointmentDate)
        {
            string title = UserName.ToUpper() + "'s " + VaccineName + " Vaccination";

            DeleteEvent(AppointmentDate, title);
        }

        private void InsertEvent(DateTime AppointmentDate, string title)
        {
            try
            {
                // The calendar app's editor opens prefilled and nothing is saved until the user
                // confirms there, so no event ID is recorded on this path.
                var intent = new Intent(Intent.ActionInsert)
                    .SetData(CalendarContract.Events.ContentUri)
                    .PutExtra("title", title)
                    .PutExtra("beginTime", GetDateTimeMS(AppointmentDate))
                    .PutExtra("endTime", GetDateTimeMS(GetEndTime(AppointmentDate)));
                AndroidUtils.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to insert event " + title + ".");
            }
        }


        private void AddEvent(DateTime AppointmentDate, string title)
        {
            try
            {
                // -1 means no context or a failed lookup, and -2 means the device has no
                // calendars; in both cases nothing is written.
                int calendarID = GetCalendarId();

                if (calendarID == -1)
                {
                    Console.WriteLine("No Context");
                    return;
                }
                if (calendarID == -2)
                {
                    Console.WriteLine("No calendar");
                    return;
                }
                ContentValues eventValues = new ContentValues();
                eventValues.Put("calendar_id", calendarID);
                eventValues.Put("title", title);
                eventValues.Put("dtstart", GetDateTimeMS(AppointmentDate));
                eventValues.Put("dtend", GetDateTimeMS(GetEndTime(AppointmentDate)));
                // The device default zone matches the zone GetDateTimeMS uses to build the start
                // and end times.
                eventValues.Put("eventTimezone", Java.Util.TimeZone.Default.ID);
                eventValues.Put("eventEndTimezone", Java.Util.TimeZone.Default.ID);

                try
                {
                    var uri = AndroidUtils.Context.ContentResolver.Insert(CalendarContract.Events.ContentUri, eventValues);
                    Console.WriteLine("Uri for new event: {0}", uri);

                    // The inserted event's URI ends with its row ID, which DeleteEvent later
                    // appends back onto Events.ContentUri.
                    string eventID = uri.LastPathSegment;

                    System.Console.WriteLine("eventID: " + eventID);
                    Helpers.Settings.AddEventId(title, eventID);
                    ContentValues reminderValues = new ContentValues();
                    // 1440 minutes puts the reminder 24 hours before the start, and method 1 is
                    // the calendar provider's alert method.
                    reminderValues.Put("minutes", 1440);
                    reminderValues.Put("event_id", eventID);
                    reminderValues.Put("method", 1);
                    uri = AndroidUtils.Context.ContentResolver.Insert(CalendarContract.Reminders.ContentUri, reminderValues);
                }

                catch (Exception ex)
                {
                    Console.WriteLine("Exception adding event " + title + ": " + ex.Message);
                }
                Console.WriteLine("Success");
            }
            catch(Exception ex)
            {
                Console.WriteLine("Failed to add event " + title + ".");
            }

            return;
        }

        private void DeleteEvent(DateTime AppointmentDate, string title)
        {
            try
            {
                // If the stored value is not a number, such as "empty", long.Parse throws and the
                // empty catch turns the call into a no-op.
                var eventid = Helpers.Settings.GetEventId(title);

                var cr = AndroidUtils.Context.ContentResolver;
                var uri = ContentUris.WithAppendedId(CalendarContract.Events.ContentUri, long.Parse(eventid));
                Console.WriteLine("Uri for deleted event: {0}", uri);

                cr.Delete(uri, null, null);

                // Marks the title as having no calendar event, so a later delete for it parses
                // nothing.
                Helpers.Settings.AddEventId(title, "empty");

            }
            catch
            {
            }
        }

        public bool EventExists(string UserName, string VaccineName, DateTime AppointmentDate)
        {
            string title = UserName.ToUpper() + "'s " + VaccineName + " Vaccination";

            // A match also refreshes the event ID stored for the title, so RemoveEvent can then
            // find an event that was created through the insert screen.
            return (QueryEventExists(title, AppointmentDate, VaccineName));

        }

        private bool QueryEventExists(string title, DateTime dt, string vaccineName)
        {
            try
            {
                // The search covers one day either side of the appointment: 10 May 09:00 searches
                // instances from 9 May 09:00 to 11 May 09:00.
                long beginTime = GetDateTimeMS(dt.AddDays(-1));
                long futureTime = GetDateTimeMS(dt.AddDays(1));

                var cr = AndroidUtils.Context.ContentResolver;
                string selection = "title = ?";
                string[] selectionArgs = new string[] { title };
                var builder = Android.Provider.CalendarContract.Instances.ContentUri.BuildUpon();
                // The Instances URI takes the range begin and end as two appended path IDs, in
                // that order.
                ContentUris.AppendId(builder, beginTime);
                ContentUris.AppendId(builder, futureTime);

                var eventCursor = cr.Query(builder.Build(),
                        INSTANCE_PROJECTION, selection, selectionArgs, null);

                // Returns on the first matching row, so with several matches only the first one's
                // ID is stored.
                while (eventCursor.MoveToNext())
                {
                    string eventID = eventCursor.GetLong(PROJECTION_ID_INDEX).ToString();
                    Helpers.Settings.AddEventId(title, eventID);

                    eventCursor.Close();
                    return true;
                }

                eventCursor.Close();
                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception on checking if event exists for vaccine " + vaccineName + ": " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Picks the first calendar the provider returns and uses its ID for new events.
        /// </summary>
        private int GetCalendarId()
        {
            try
            {
                Android.Net.Uri CALENDAR_URI = CalendarContract.Calendars.ContentUri;
                String[] CALENDAR_PROJECTION = new String[]
                    { CalendarContract.Calendars.InterfaceConsts.Id,CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, CalendarContract.Calendars.InterfaceConsts.AccountName };

                if (AndroidUtils.Context == null)
                {
                    return -1;
                }
                Android.Database.ICursor calendarCursor = AndroidUtils.Context.ManagedQuery(CALENDAR_URI, CALENDAR_PROJECTION, null, null, null);

                if (calendarCursor.Count != 0)
                    calendarCursor.MoveToPosition(0);
                else { return -2; }

                return calendarCursor.GetInt(
                    calendarCursor.GetColumnIndex(CALENDAR_PROJECTION[0]));
                }
            catch
            {
                Console.WriteLine("Failed to get the calendar ID.");
                return -1;
            }
        }

        /// <summary>
        /// Converts the date's fields to epoch milliseconds in the device default zone. Java months
        /// are zero-based, so May (5) is set as 4. Seconds and milliseconds are not set and keep
        /// their values from the current time.
        /// </summary>
        private long GetDateTimeMS(DateTime date)
        {
            Calendar calendar = Calendar.GetInstance(Java.Util.TimeZone.Default);
            calendar.Set(Java.Util.CalendarField.Year, date.Year);
            calendar.Set(Java.Util.CalendarField.Month, date.Month - 1);
            calendar.Set(Java.Util.CalendarField.DayOfMonth, date.Day);
            calendar.Set(Java.Util.CalendarField.HourOfDay, date.Hour);
            calendar.Set(Java.Util.CalendarField.Minute, date.Minute);
            return calendar.TimeInMillis;
        }

        /// <summary>
        /// Every event lasts one hour from its start.
        /// </summary>
        private DateTime GetEndTime(DateTime date)
        {
            return date.AddHours(1);
        }

    }
}
