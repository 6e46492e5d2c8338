/*
 * Base view model for preferences wizard pages. It blocks the Next step unless an option has
 * changed, and a one-shot DoNotLeave flag can veto a single attempt. When the main window content
 * is about to change while this page is the first page of the open preferences wizard, it runs the
 * wizard's leave confirmation and leave action, then reports the wizard as closed. Subclasses
 * supply change detection and Apply.
 */
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using DTClient.MainWindow;
using DTClient.View.WizardControls;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewModel.Wizards.Pages.Preferences
{
    public class PreferencesPageBase : DTWizardPageBaseVM
    {
        #region Public properties

        #region DoNotLeave
        private bool _doNotLeave;

        /// <summary>
        /// One-shot veto: while true, the next CanMoveToNextPage call returns false and resets it
        /// to false.
        /// </summary>
        public bool DoNotLeave
        {
            get { return _doNotLeave; }
            set
            {
                if (SetProperty(ref _doNotLeave, value, nameof(DoNotLeave)))
                    OnPropertyChanged(nameof(DoNotLeave));
            }
        }
        #endregion

        #endregion Public properties

        public PreferencesPageBase(DTWizardBase wizard) : base(wizard)
        {
            EventAggregator.OnBeforeMainContentChanged += OnBeforeMainContentChanged;
        }

        /// <summary>
        /// Runs on every main content change; the three checks limit it to the case where this
        /// instance is the model of page 0 of the active preferences wizard. The closed event fires
        /// whether or not the leave action ran.
        /// </summary>
        private void OnBeforeMainContentChanged()
        {
            if (DTLiteUltraMainWindowVM.Instance.CurrentContent is WizardContainer &&
                DTLiteUltraMainWindowVM.Instance.WizardHost.CurrentWizard is PreferencesPageWizard &&
                DTLiteUltraMainWindowVM.Instance.WizardHost.CurrentWizard.Pages[0].Model == this)
            {
                bool needsSave;
                // LeaveConfirmed is asked only when confirmation is needed, and the leave action
                // runs only when the user confirmed and needsSave came back true.
                if (Wizard.LeaveConfirmationNeeded() && Wizard.LeaveConfirmed(out needsSave) && needsSave)
                {
                     Wizard.OnLeaveWithAction();
                }
                EventAggregator.FireWizardClosed(Wizard.WizardType.ToString());
            }
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (DoNotLeave)
            {
                DoNotLeave = false;
                return false;
            }

            // The base IsAnyOptionChanged always returns false, so a subclass must override it for
            // Next ever to be allowed.
            if (!IsAnyOptionChanged())
                return false;
            return base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
        }

        public virtual bool IsAnyOptionChanged()
        {
            return false;
        }

        public virtual bool Apply()
        {
            return true;
        }

        public override void SetNextButtonText()
        {
            _nextButtonText.TranslationId = 9219;
        }
    }
}
