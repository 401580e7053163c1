/*
 * Declares an empty class with a do-nothing parameterless constructor.
 */
using PCLStorage;

namespace ZenvaNo.SaveTheDate
{
    public class Upgrade
    {
        public Upgrade()
        {
        }
    }
}
