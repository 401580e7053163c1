using Android.Views.InputMethods;
using Android.Content;
using Android.Views;
using Xamarin.Forms;
using Android.App;

namespace ZenvaNo.SaveTheDate.Droid
{
    public class KeyboardManager : IKeyboardManager
    {

        /// <summary>
        /// Works only when Forms.Context is an Activity; other contexts are silently ignored.
        /// </summary>
        public void HideKeyboard()
        {
            Context context = Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            if (inputMethodManager == null)
                return;

            // CurrentFocus is null when nothing has focus, which makes the token lookup throw.
            var activity = context as Activity;
            if (activity != null)
            {
                // Close any keyboard on screen
                var token = activity.CurrentFocus.WindowToken;
                inputMethodManager.HideSoftInputFromWindow(token, HideSoftInputFlags.None);
                // Drop focus from any active entries
                activity.Window.DecorView.ClearFocus();
            }
        }

        public void ShowKeyboard()
        {
            Context context = Forms.Context;
            var inputMethodManager = context.GetSystemService(Context.InputMethodService) as InputMethodManager;

            if (inputMethodManager == null)
                return;

            var activity = context as Activity;
            if (activity != null)
            {
                // Show keyboard on screen
                var token = activity.CurrentFocus.WindowToken;
                // Forced keeps the keyboard up until it is hidden explicitly.
                inputMethodManager.ShowSoftInputFromInputMethod(token, ShowFlags.Forced);
            }
        }
    }
}
