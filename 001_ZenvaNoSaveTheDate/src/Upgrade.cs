using ZenvaNo.SaveTheDate.Auth;
using Plugin.Media.Abstractions;
using PCLStorage;
using Plugin.Contacts;
using Plugin.Contacts.Abstractions;

namespace ZenvaNo.SaveTheDate
{
    /// <summary>
    /// Has no members yet, so constructing it performs no work.
    /// </summary>
    public class Upgrade
    {
        public Upgrade()
        {
        }
    }
}
