namespace ZenvaNo.SaveTheDate.Models
{
    /// <summary>
    /// One contact of the phone's address book in a list.
    /// </summary>
    public class ContactListItemModel
    {
        public string Name { get; set; }

        public string PhoneNumber { get; set; }
    }
}
