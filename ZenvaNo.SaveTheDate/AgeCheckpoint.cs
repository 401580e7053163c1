/*
 * Holds one checkpoint of a schedule, serving both as a row stored through SQLite and as an item
 * read from schedule JSON. The hyphenated JSON names map the fixed schedule data, while the
 * appointment, completion and position fields carry per-profile state alongside it.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace ZenvaNo.SaveTheDate
{
    public class AgeCheckpoint
    {
        /// <summary>
        /// SQLite generates this key on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int ReferenceId { get; set; }

        [JsonProperty(PropertyName = "checkpoint-id")]
        public int CheckpointId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        /// <summary>
        /// Through DashTextConverter, a "-" in the JSON reads as 0, and 0 is written back as "-";
        /// the same holds for the three fields below.
        /// </summary>
        [JsonProperty(PropertyName = "days-since-birth"), JsonConverter(typeof(DashTextConverter))]
        public int DueSinceBirthInDays { get; set; }

        [JsonProperty(PropertyName = "months-since-birth"), JsonConverter(typeof(DashTextConverter))]
        public int DueSinceBirthInMonths { get; set; }

        [JsonProperty(PropertyName = "leniency-days"), JsonConverter(typeof(DashTextConverter))]
        public int LeniencyInDays { get; set; }

        [JsonProperty(PropertyName = "leniency-months"), JsonConverter(typeof(DashTextConverter))]
        public int LeniencyInMonths { get; set; }

        /// <summary>
        /// Derived only from CompletedDate; set or clear that date to change it.
        /// </summary>
        [JsonIgnore]
        public bool IsCompleted => CompletedDate.HasValue;

        public DateTime? AppointmentDate { get; set; }

        public TimeSpan DueIn { get; set; }

        public DateTime? CompletedDate { get; set; }

        [JsonProperty(PropertyName = "about-information")]
        public string About { get; set; }

        [JsonProperty(PropertyName = "prevention-against-information")]
        public string PreventionAgainst { get; set; }

        public string Notes { get; set; }

        public bool IsFirst { get; set; }

        public bool IsLast { get; set; }
    }
}
