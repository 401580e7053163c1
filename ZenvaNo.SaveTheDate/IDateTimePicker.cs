/*
 * Declares date and time dialogs that report dismissal through a handler receiving
 * DialogEventArgs.
 */
namespace ZenvaNo.SaveTheDate
{
    public delegate void DismissEventHandler(object sender, DialogEventArgs e);

    public interface IDateTimePicker
    {
        void StartDateDialog(DismissEventHandler dismissedEvent);
        void StartTimeDialog(DismissEventHandler dismissedEvent);
    }
}
