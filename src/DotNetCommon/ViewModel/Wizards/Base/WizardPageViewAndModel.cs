using System.Windows.Controls;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// One page of a wizard: its view and the view model the view is bound to.
    /// </summary>
    public class WizardPageViewAndModel : ViewModelPair<UserControl, DTWizardPageBaseVM>
    {
        public WizardPageViewAndModel(UserControl view, DTWizardPageBaseVM model)
            : base(view, model)
        {
            if (view != null)
            {
                view.DataContext = model;
            }
        }
    }
}
