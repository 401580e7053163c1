/*
 * Declares showing and hiding the on-screen keyboard.
 */
namespace ZenvaNo.SaveTheDate
{
    public interface IKeyboardManager
    {
        void HideKeyboard();
        void ShowKeyboard();
    }
}
