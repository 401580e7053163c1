// Stand-in for Plugin.Contacts (the phone's address book): the contacts are the device's
// contacts.json in its storage folder, e.g. [{"DisplayName": "Dr Lee", "Phones": [{"Number": "02 9999 0000"}]}].
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Plugin.Contacts.Abstractions;

namespace Plugin.Contacts
{
	public static class CrossContacts
	{
		public static ContactsImplementation Current { get; } = new ContactsImplementation();
	}

	public class ContactsImplementation
	{
		/// <summary>The address book as it is now; empty when the phone has no contacts.json.</summary>
		public IQueryable<Contact> Contacts
		{
			get
			{
				var file = Path.Combine(StandIn.Phone.DataDir, "contacts.json");
				var contacts = File.Exists(file) ? JsonConvert.DeserializeObject<List<Contact>>(File.ReadAllText(file)) : new List<Contact>();
				return contacts.AsQueryable();
			}
		}
	}
}

namespace Plugin.Contacts.Abstractions
{
	public class Contact
	{
		public string DisplayName { get; set; }

		public List<Phone> Phones { get; set; } = new List<Phone>();
	}

	public class Phone
	{
		public string Number { get; set; }
	}
}
