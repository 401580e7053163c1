/*
 * Returns contacts as an observable collection of list item models.
 */
using System.Collections.ObjectModel;

namespace ZenvaNo.SaveTheDate.Models
{
    public interface IContact
    {
        ObservableCollection<ContactListItemModel> GetContactList();
    }
}
