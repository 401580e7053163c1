/*
 * SQLite row class for one immunisation entry: an auto-increment id, timing in days and months
 * since birth with leniency allowances, descriptive text, and completion and doctor appointment
 * state.
 */
using SQLite;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public class immunisation_table_new
	{
		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public long immunisation_id { get; set; }
		public string name { get; set; }
		public string label { get; set; }
		public int days_since_birth { get; set; }
		public int months_since_birth { get; set; }
		public int leniency_days { get; set; }
		public int leniency_months { get; set; }
		public string about_information { get; set; }
		public string vacc_json { get; set; }
		public string prev_against_info { get; set; }
		/// <summary>
		/// Completion and appointment flags are stored as int, each with its date kept as a string.
		/// </summary>
		public int completed { get; set; }
		public string completed_date { get; set; }
		public int doc_appt { get; set; }
		public string doc_appt_date { get; set; }
		public string notes { get; set; }
	}
}
