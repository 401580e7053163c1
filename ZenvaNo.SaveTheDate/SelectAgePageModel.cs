/*
 * Backs the age-selection screen with a fixed title and a command that logs the pick, steps back,
 * then opens the profile form.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ZenvaNo.SaveTheDate
{
    public class SelectAgePageModel : PastichePageModel
    {
        public override string Title { get { return "Profile"; } }
        public bool IsSelectAgeViewVisible { get { return true; } }

        public ICommand SelectAgeCommand {
            get {
                return new Command((ageGroup) => {
                    // The null-conditional call skips logging when no IAdjustSession is
                    // registered.
                    DependencyService.Get<IAdjustSession>()?.FireEvent(AdjustEventName.SelectProfileAge);
                    Navigation.NavigateBack();
                    NavigateTo<ProfileFormPageModel>(ageGroup, null);
                });
            }
        }
    }
}
