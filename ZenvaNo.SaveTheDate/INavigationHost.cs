/*
 * Navigates forward to a page model type with a parameter and an extra, or navigates back.
 */
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
    public interface INavigationHost
    {
        Task NavigateTo<TPageModel>(object parameter = null, object extra = null)
            where TPageModel : IViewModel;

        Task NavigateBack();
    }
}
