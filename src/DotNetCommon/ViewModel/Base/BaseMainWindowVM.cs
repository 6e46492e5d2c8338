using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Licensing;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Base
{
    /// <summary>
    /// The main window's view model: what the window shows now (a catalog, a list, the wizard panel
    /// or the licence page), the wizard host and the licence page's view model.
    /// </summary>
    public abstract class BaseMainWindowVM : NotifyPropertyChangedObject
    {
        private object _currentContent;
        private DTWizardHostBase _wizardHost;
        private object _wizardContainerControl;
        private LicenseViewModel _licenseViewModel;
        private RelayCommand _showLicenseCommand;
        private RelayCommand _hideWizardCommand;
        private RelayCommand _refreshCommand;

        /// <summary>
        /// Setting new content first raises OnBeforeMainContentChanged, so the page being left can
        /// let go (a browsed network device is disconnected).
        /// </summary>
        public object CurrentContent
        {
            get { return _currentContent; }
            set
            {
                if (_currentContent == value)
                    return;
                EventAggregator.FireBeforeMainContentChanged();
                _currentContent = value;
                OnPropertyChanged("CurrentContent");
                OnPropertyChanged("IsWizardPanelShown");
            }
        }

        public DTWizardHostBase WizardHost
        {
            get { return _wizardHost; }
            set
            {
                if (_wizardHost == value)
                    return;
                _wizardHost = value;
                OnPropertyChanged("WizardHost");
            }
        }

        /// <summary>
        /// The control that shows the current wizard's page with its buttons.
        /// </summary>
        public object WizardContainerControl
        {
            get { return _wizardContainerControl; }
            set
            {
                _wizardContainerControl = value;
                if (_wizardContainerControl is System.Windows.FrameworkElement)
                {
                    ((System.Windows.FrameworkElement)_wizardContainerControl).DataContext = this;
                }
                OnPropertyChanged("WizardContainerControl");
            }
        }

        public bool IsWizardPanelShown
        {
            get { return CurrentContent != null && CurrentContent == WizardContainerControl; }
        }

        public LicenseViewModel LicenseViewModel
        {
            get { return _licenseViewModel ?? (_licenseViewModel = new LicenseViewModel()); }
        }

        /// <summary>
        /// Shows the panel of the current wizard.
        /// </summary>
        public void ShowWizard()
        {
            if (WizardHost != null && WizardHost.CurrentWizard != null)
            {
                EventAggregator.FireShowWizardPanel();
            }
        }

        public ICommand ShowLicenseCommand
        {
            get { return _showLicenseCommand ?? (_showLicenseCommand = new RelayCommand(ShowLicense)); }
        }

        public ICommand HideWizardCommand
        {
            get { return _hideWizardCommand ?? (_hideWizardCommand = new RelayCommand(HideWizardCmdExec)); }
        }

        public ICommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new RelayCommand(Refresh)); }
        }

        /// <summary>
        /// Shows the page the window opens with.
        /// </summary>
        public abstract void SetFirstMainPage();

        protected virtual void ShowLicense()
        {
            CurrentContent = LicenseViewModel;
        }

        protected virtual void HideWizardCmdExec()
        {
            SetFirstMainPage();
        }

        protected virtual void Refresh()
        {
            LicenseViewModel.RefreshLicenseInfo();
        }
    }
}
