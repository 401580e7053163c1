/*
 * Declares calendar operations keyed by user name, vaccine name and appointment date: create,
 * automatic create, remove, and an existence check.
 */
using System;
namespace ZenvaNo.SaveTheDate
{
    public interface ICalenderManager
    {
        void CreateEvent(string UserName, string VaccineName, DateTime AppointmentDate);
        void CreateEventAuto(string UserName, string VaccineName, DateTime AppointmentDate);
        void RemoveEvent(string UserName, string VaccineName, DateTime AppointmentDate);
        bool EventExists(string UserName, string VaccineName, DateTime AppointmentDate);
    }
}
