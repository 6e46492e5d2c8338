using System;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// A preferences wizard: one settings page whose Next button applies the changes and stays on
    /// the page. Leaving with unapplied changes asks whether to apply them.
    /// </summary>
    public class PreferencesPageWizard : DTWizardBase
    {
        private readonly Func<DTWizardPageBaseVM, bool> _apply;

        /// <summary>
        /// apply writes the page's settings and tells whether that succeeded.
        /// </summary>
        public PreferencesPageWizard(ProjectType wizardType, Func<DTWizardPageBaseVM, bool> apply)
            : base(wizardType)
        {
            _apply = apply;
        }

        /// <summary>
        /// Applies the page; after a successful apply the page reads its settings again, so the
        /// applied values become the ones changes are measured from.
        /// </summary>
        protected override bool OnNext(WizardPageViewAndModel page)
        {
            if (_apply(page.Model))
            {
                OnShowPage(page, page);
            }
            return false;
        }

        /// <summary>
        /// Next is enabled only while an option differs from the applied settings.
        /// </summary>
        public override bool LeaveConfirmationNeeded()
        {
            return CurrentPage != null && CurrentPage.Model.NextIsEnabled;
        }
    }
}
