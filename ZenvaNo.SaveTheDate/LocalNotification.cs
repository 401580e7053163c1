/*
 * Holds the title, body, id, notify date and an extra integer for one local notification.
 */
using System;

namespace ZenvaNo.SaveTheDate
{
    public class LocalNotification
    {
        public string Title {get; set;}
        public string Body {get; set;}
        public int Id {get; set;}
        public DateTime NotifyDate { get; set;}
        public int Extra { get; set;}

    }
}
