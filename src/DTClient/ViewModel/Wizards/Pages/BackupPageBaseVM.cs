using System.ComponentModel;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// A page of the backup wizard, bound to the wizard's task: each change of the task asks the
    /// page again whether Next is allowed.
    /// </summary>
    public abstract class BackupPageBaseVM : DTWizardPageBaseVM
    {
        private BackupTaskRecord _backupTask;

        protected BackupPageBaseVM(BackupWizard wizard) : base(wizard)
        {
        }

        public BackupTaskRecord BackupTask
        {
            get { return _backupTask; }
        }

        /// <summary>
        /// The wizard may have been given another task since the page was last shown.
        /// </summary>
        public override void SetInitialValues()
        {
            if (_backupTask != null)
                _backupTask.PropertyChanged -= OnTaskChanged;
            _backupTask = ((BackupWizard)Wizard).BackupTask;
            _backupTask.PropertyChanged += OnTaskChanged;
            OnPropertyChanged(nameof(BackupTask));
        }

        private void OnTaskChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(NextIsEnabled));
        }

        protected abstract bool IsComplete { get; }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
            return _backupTask != null && IsComplete;
        }
    }
}
