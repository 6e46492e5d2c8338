namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// Builds the wizard of a type with its pages; null for a type this program has no wizard for.
    /// </summary>
    public interface IWizardViewFactory
    {
        DTWizardBase CreateWizard(ProjectType wizardType);

        /// <summary>
        /// True when this program has a wizard of wizardType.
        /// </summary>
        bool CanCreateWizard(ProjectType wizardType);
    }
}
