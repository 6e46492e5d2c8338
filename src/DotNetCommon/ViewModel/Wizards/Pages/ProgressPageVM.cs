using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages
{
    /// <summary>
    /// A page that runs a wizard's operation; while it runs, the wizard cannot close and no drive
    /// can be added.
    /// </summary>
    public class ProgressPageVM : DTWizardPageBaseVM
    {
        private bool _isOperationInProgress;

        public ProgressPageVM(DTWizardBase wizard) : base(wizard)
        {
        }

        public bool IsOperationInProgress
        {
            get { return _isOperationInProgress; }
            set { SetProperty(ref _isOperationInProgress, value, nameof(IsOperationInProgress)); }
        }
    }
}
