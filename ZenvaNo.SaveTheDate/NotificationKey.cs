/*
 * Enumerates 28 notification keys: offsets around a date, April and June Aboriginal series of
 * three each, fourteen pregnancy weeks, and two adolescent reminders.
 */
using Autofac;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public enum NotificationKey
    {
        /// <summary>
        /// Values are implicit and start at zero, so inserting or reordering members changes the
        /// integer of every member after it.
        /// </summary>
        TwoWeekBefore,
        FiveDayBefore,
        Today,
        Yesterday,
        OneWeekAgo,
        TwoWeekAgo,
        AboriginalAprilOne,
        AboriginalAprilTwo,
        AboriginalAprilThree,
        AboriginalJuneOne,
        AboriginalJuneTwo,
        AboriginalJuneThree,
        PregnancyWeekOne,
        PregnancyWeekTwo,
        PregnancyWeekThree,
        PregnancyWeekFour,
        PregnancyWeekFive,
        PregnancyWeekSix,
        PregnancyWeekSeven,
        PregnancyWeekEight,
        PregnancyWeekNine,
        PregnancyWeekTen,
        PregnancyWeekEleven,
        PregnancyWeekTwelve,
        PregnancyWeekThirteen,
        PregnancyWeekFourterrn,
        AdolescentOne,
        AdolescentTwo
    }

}
