/*
 * Holds the state a top bar view binds to: a title, each button's visibility, the right button's
 * image and text, and whether each button can be tapped. The caller passes two async handlers to
 * the constructor, and the left and right commands each await one of them. Each command disables
 * its button while its handler runs and raises PropertyChanged before and after, so bindings
 * refresh. SetTitle and SetButtons assign their values first, then raise PropertyChanged for each
 * one.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public class TopBarViewModel : INotifyPropertyChanged
    {
        public TopBarViewModel(Func<Task> onLeftButtonTapped, Func<Task> onRightButtonTapped)
        {
            // The button is disabled and announced before the handler is awaited, so a view bound
            // to IsLeftButtonEnabled blocks repeat taps until the task completes.
            LeftButtonCommand = new Command(async () =>
            {
                IsLeftButtonEnabled = false;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLeftButtonEnabled)));
                await onLeftButtonTapped();
                IsLeftButtonEnabled = true;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLeftButtonEnabled)));
            });

            RightButtonCommand = new Command(async () =>
            {
                IsRightButtonEnabled = false;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRightButtonEnabled)));
                await onRightButtonTapped();
                IsRightButtonEnabled = true;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRightButtonEnabled)));
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand LeftButtonCommand { get; }
        public ICommand RightButtonCommand { get; }

        public string Title { get; private set; }

        /// <summary>
        /// Both buttons start enabled, so they can be tapped before any command has run.
        /// </summary>
        public bool IsRightButtonEnabled { get; set; } = true;

        public bool IsLeftButtonEnabled { get; set; } = true;

        public ImageSource RightButtonImage { get; set; }
        /// <summary>
        /// These setters raise no notification; only SetButtons announces changes to them.
        /// </summary>
        public bool IsLeftButtonVisible { get; set; }
        public bool IsRightButtonVisible { get; set; }
        public string RightButtonText { get; set; }

        public void SetTitle(string title)
        {
            Title = title;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
        }

        /// <summary>
        /// Right-button visibility depends only on the image. For example,
        /// SetButtons(rightButtonText: "Save") sets the text but leaves IsRightButtonVisible false.
        /// Calling with no arguments hides both buttons and clears the image and text.
        /// </summary>
        public void SetButtons(bool leftButtonImageVisible = false, ImageSource rightButtonImage = null, string rightButtonText = null)
        {
            IsLeftButtonVisible = leftButtonImageVisible;
            RightButtonText = rightButtonText;
            RightButtonImage = rightButtonImage;
            IsRightButtonVisible = rightButtonImage != null;

            // Notifications are raised only after every assignment, so any handler reads the
            // complete new state.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLeftButtonVisible)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RightButtonImage)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRightButtonVisible)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RightButtonText)));
        }
    }
}
