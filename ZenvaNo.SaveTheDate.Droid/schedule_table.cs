/*
 * SQLite row class for one person's schedule, holding name, dob as a long, postcode and doctor
 * contact details.
 */
using SQLite;
using System.Collections.Generic;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
	public class schedule_table
	{

		[PrimaryKey, AutoIncrement]
		public int id { get; set; }
		public string name { get; set; }
		public long dob { get; set; }
		public int aboriginal { get; set; }
		public int postcode { get; set; }
		public string doc_name { get; set; }
		public string doc_phone_number { get; set; }
		/// <summary>
		/// A public field, not a property, that starts as an empty list for each instance.
		/// </summary>
		public List<immunisation_table_new> immunisationList = new List<immunisation_table_new>();
	}
}
