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

            var activity = context as Activity;
            if (activity != null)
            {
                // Close any keyboard on screen; with nothing focused, through the window's own token
                var token = (activity.CurrentFocus ?? activity.Window.DecorView).WindowToken;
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
            // The keyboard is shown for the focused view; with none focused there is nothing to type in.
            if (activity?.CurrentFocus != null)
            {
                // Show keyboard on screen
                // Forced keeps the keyboard up until it is hidden explicitly.
                inputMethodManager.ShowSoftInput(activity.CurrentFocus, ShowFlags.Forced);
            }
        }
    }
}
