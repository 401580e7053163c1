/*
 * Updates, asynchronously retrieves, or clears a Xamarin.Auth account.
 */
using System.Threading.Tasks;
using Xamarin.Auth;

namespace ZenvaNo.SaveTheDate.Service
{
    public interface IAccountService
    {
        void Update(Account account);
        Task Retrieve();
        void Clear();
    }
}
