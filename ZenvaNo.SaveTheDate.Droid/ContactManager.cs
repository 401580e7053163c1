using System.Collections.ObjectModel;
using System.Linq;
using Plugin.Contacts;
using Xamarin.Forms;
using ZenvaNo.SaveTheDate.Droid;
using ZenvaNo.SaveTheDate.Models;

[assembly: Dependency(typeof(ContactManager))]
namespace ZenvaNo.SaveTheDate.Droid
{
    public class ContactManager : IContact
    {
        /// <summary>
        /// The phone's contacts that have a phone number, by name, each with its first number.
        /// </summary>
        public ObservableCollection<ContactListItemModel> GetContactList()
        {
            var contacts = new ObservableCollection<ContactListItemModel>();
            foreach (var contact in CrossContacts.Current.Contacts.Where(c => c.Phones.Count > 0).OrderBy(c => c.DisplayName))
            {
                contacts.Add(new ContactListItemModel { Name = contact.DisplayName, PhoneNumber = contact.Phones[0].Number });
            }
            return contacts;
        }
    }
}
