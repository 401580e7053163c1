            /*
             * Tracks which of four bottom-bar buttons is selected and passes taps to an async
             * callback supplied by the owner. A tap runs TapCommand, whose parameter becomes a tab
             * index for that callback; tapping does not change the selection. The owner must call
             * SetSelected, which signals that IsButtonSelected changed so bound buttons re-read
             * their flags.
             */
            using System;
            using System.ComponentModel;
            using System.Threading.Tasks;
            using System.Windows.Input;
            using Xamarin.Forms;
            using System.Collections.Generic;

            namespace ZenvaNo.SaveTheDate
            {
                public class BottomBarViewModel : INotifyPropertyChanged
                {
                    private Func<int, Task> _notifyOnTabTapped;
                    public BottomBarViewModel(Func<int, Task> notifyOnTabTapped)
                    {
                        _notifyOnTabTapped = notifyOnTabTapped;
                        TapCommand = new Command(OnTabTapped);
                    }
                    public int SelectedIndex { get; private set; }

                    public void SetSelected(int newIndex)
                    {
                        SelectedIndex = newIndex;
                        // Signals IsButtonSelected rather than SelectedIndex, because views bind
                        // to the flag list and SelectedIndex raises no notification of its own.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonSelected"));
                    }

                    private async void OnTabTapped(object commandParameter)
                    {
                        // The parameter must be a numeric string: "2" gives 2, while a non-numeric
                        // string makes Int32.Parse throw.
                        int tabIndex = Int32.Parse((string)commandParameter);
                        await _notifyOnTabTapped(tabIndex);
                    }

                    public IList<bool> IsButtonSelected
                    {
                        get 
                        {
                            // Each read builds a new list: SelectedIndex 1 gives false, true,
                            // false, false, and an index outside 0 to 3 gives all false.
                            List<bool> retList = new List<bool>();
                            retList.Add(SelectedIndex == 0);
                            retList.Add(SelectedIndex == 1);
                            retList.Add(SelectedIndex == 2);
                            retList.Add(SelectedIndex == 3);
                            return retList;
                        }
                    }

                    public ICommand TapCommand { get; }

                    public event PropertyChangedEventHandler PropertyChanged;
                }
            }
