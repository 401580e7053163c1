/*
 * Contract for objects with an asynchronous edit mode, exposing current state and a change event.
 */
using System.Threading.Tasks;

namespace ZenvaNo.SaveTheDate
{
    public interface IEditable
    {
        Task StartEditing();

        Task StopEditing();

        bool IsEditing { get; }
        bool CanBeEdited { get; }
        event System.EventHandler EditStateChanged;
    }
}
