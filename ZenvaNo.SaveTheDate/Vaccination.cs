using System;
using SQLite;

namespace ZenvaNo.SaveTheDate
{
    /// <summary>
    /// A vaccine recorded by hand for a profile; ReferenceId is the Id of that profile.
    /// </summary>
    public class Vaccination
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int ReferenceId { get; set; }

        public string VaccinationName { get; set; }

        public DateTime? VaccinationDate { get; set; }
    }
}
