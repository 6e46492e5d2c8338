using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;

namespace IxlaVex.ViewModel.Base
{
    /// <summary>
    /// Base of the page models: the wizard's buttons (Next, Back, Cancel) run through here.
    /// </summary>
    internal abstract class WizardPage : NotifyPropertyChangedObject
    {
        protected readonly BaseWizard _wizard;
        private RelayCommand _nextCommand;
        private RelayCommand _backCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _licensePageCommand;

        protected WizardPage(BaseWizard wizard)
        {
            _wizard = wizard;
        }

        public abstract string PageName { get; }

        /// <summary>
        /// Called before the page is shown; false keeps it off the screen.
        /// </summary>
        public virtual bool OnShowPage(string navigateFrom)
        {
            return true;
        }

        /// <summary>
        /// Cancel button or window close button: leaves setup.
        /// </summary>
        public virtual void OnCancel(bool byCloseButton)
        {
            App.ExitApp();
        }

        protected virtual void NavigateToNextPage()
        {
        }

        protected virtual bool IsCancelEnabled()
        {
            return true;
        }

        protected virtual bool CanGoNext()
        {
            return IsCancelEnabled();
        }

        public virtual string OfferSubheader => null;

        /// <summary>
        /// Off, like Cancel, while the page runs its work (the install page goes on by itself), and
        /// while the page's CanGoNext holds it back.
        /// </summary>
        public ICommand NextCommand => _nextCommand ?? (_nextCommand = new RelayCommand(NavigateToNextPage, CanGoNext));

        public ICommand BackCommand => _backCommand ?? (_backCommand = new RelayCommand(_wizard.GoBack, () => _wizard.CanGoBack && IsCancelEnabled()));

        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => OnCancel(false), IsCancelEnabled));

        public ICommand LicensePageCommand => _licensePageCommand ?? (_licensePageCommand = new RelayCommand(() => _wizard.NavigateTo("License")));
    }
}
