/*
 * Holds one vaccine row for binding: name, date and images are plain properties that raise no
 * change notice, while StartEditing and StopEditing set or clear the delete command and notify the
 * view.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    /// <summary>
    /// One row of the list of recorded vaccines; while editing it carries the command that deletes it.
    /// </summary>
    public class VaccinationListModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string VaccinationName { get; set; }

        public DateTime? VaccinationDate { get; set; }

        public ImageSource VaccineBackgroundImage { get; set; }

        public ImageSource VaccineDeleteIcon { get; set; }

        public ICommand DeleteCommand { get; private set; }

        /// <summary>
        /// Computed from the command, so no separate flag can disagree with it.
        /// </summary>
        public bool IsEditing => DeleteCommand != null;

        public void StartEditing(ICommand deleteCommand)
        {
            DeleteCommand = deleteCommand;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DeleteCommand)));
            // IsEditing has no setter, so its notice has to be raised here along with the
            // command's.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEditing)));
        }

        public void StopEditing()
        {
            StartEditing(null);
        }
    }
}
