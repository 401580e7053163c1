/*
 * Asynchronous load hook taking a parameter and an optional extra that defaults to null.
 */
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
    public interface ILoadable
    {
        Task Load(object parameter, object extra = null);
    }
}
