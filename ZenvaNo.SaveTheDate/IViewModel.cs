/*
 * Page models raise property changes and carry a settable navigation host.
 */
using System.ComponentModel;

namespace ZenvaNo.SaveTheDate
{
    public interface IViewModel : INotifyPropertyChanged
    {
        INavigationHost Navigation { get; set; }
    }
}
