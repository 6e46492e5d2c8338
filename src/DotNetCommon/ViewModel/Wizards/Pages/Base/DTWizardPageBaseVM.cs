using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.ViewModel.BindableBase;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon.ViewModel.Wizards.Pages.Base
{
    /// <summary>
    /// Base of every wizard page view model: the wizard it belongs to, the error line under the
    /// page and the texts, visibility and state of the Next and Previous buttons that the wizard
    /// container shows for it.
    /// </summary>
    public class DTWizardPageBaseVM : ZBindableBase
    {
        protected Localizable _nextButtonText = new Localizable();
        protected Localizable _previousButtonText = new Localizable();
        private Localizable _errorText = new Localizable();
        private MessageBoxImage _errorMessageImage = MessageBoxImage.None;

        public DTWizardPageBaseVM(DTWizardBase wizard)
        {
            Wizard = wizard;
            SetNextButtonText();
            SetPreviousButtonText();
        }

        public DTWizardBase Wizard { get; private set; }

        /// <summary>
        /// The error line under the page; TranslationId 0 clears it.
        /// </summary>
        public Localizable ErrorText
        {
            get { return _errorText; }
        }

        public MessageBoxImage ErrorMessageImage
        {
            get { return _errorMessageImage; }
            set { SetProperty(ref _errorMessageImage, value, nameof(ErrorMessageImage)); }
        }

        public Localizable NextButtonText
        {
            get { return _nextButtonText; }
        }

        public Localizable PreviousButtonText
        {
            get { return _previousButtonText; }
        }

        /// <summary>
        /// Next reads "Next" (8459) unless a page sets its own text.
        /// </summary>
        public virtual void SetNextButtonText()
        {
            _nextButtonText.TranslationId = 8459;
        }

        /// <summary>
        /// Previous reads "Back" (8458) unless a page sets its own text.
        /// </summary>
        protected virtual void SetPreviousButtonText()
        {
            _previousButtonText.TranslationId = 8458;
        }

        public virtual Visibility NextButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// The first page of a wizard has nothing to go back to.
        /// </summary>
        public virtual Visibility PreviousButtonVisibility
        {
            get { return Wizard != null && Wizard.Pages.Count > 0 && Wizard.Pages[0].Model == this ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// The button that leaves the wizard back to the main window.
        /// </summary>
        public virtual Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// Read by the Next button; it asks the page without touching its error line.
        /// </summary>
        public virtual bool NextIsEnabled
        {
            get { return CanMoveToNextPage(false, false); }
        }

        /// <summary>
        /// True when the Next step needs administrator rights, so the button shows the shield.
        /// </summary>
        public virtual bool NextButtonUacRequired
        {
            get { return false; }
        }

        /// <summary>
        /// A page without its own rules can always move on. resetErrorState clears the error line
        /// first.
        /// </summary>
        public virtual bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (resetErrorState)
            {
                ErrorText.TranslationId = 0;
                ErrorMessageImage = MessageBoxImage.None;
            }
            return true;
        }

        /// <summary>
        /// Fills the page's fields from the settings when the page is shown.
        /// </summary>
        public virtual void SetInitialValues()
        {
        }

        /// <summary>
        /// Remembers the fields so that LoadFieldStates can bring them back.
        /// </summary>
        public virtual void SaveFieldStates()
        {
        }

        protected virtual void LoadFieldStates()
        {
        }

        /// <summary>
        /// Called each time the page becomes the wizard's current page.
        /// </summary>
        public virtual void OnShowPage()
        {
            SetInitialValues();
            OnPropertyChanged(nameof(NextIsEnabled));
            OnPropertyChanged(nameof(NextButtonUacRequired));
        }
    }
}
