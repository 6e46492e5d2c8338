using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.View.Wizards.Pages;
using DTClient.ViewModel.Wizards;
using DTClient.ViewModel.Wizards.Pages;
using DTClient.ViewModel.Wizards.Pages.Preferences;

namespace DTClient.ViewFactories
{
    /// <summary>
    /// Builds the client's wizards with their pages, one builder per wizard type. A type without a
    /// builder has no wizard in this program: CreateWizard gives null for it.
    /// </summary>
    public class DTLiteUltraWizardViewFactory : IWizardViewFactory
    {
        /// <summary>
        /// One builder per type; registering a type again replaces its builder.
        /// </summary>
        private readonly Dictionary<ProjectType, Func<DTWizardBase>> _builders = new Dictionary<ProjectType, Func<DTWizardBase>>();

        public DTLiteUltraWizardViewFactory()
        {
            // The builders must be in place before CanCreateWizard is asked, since the catalogs
            // filter their tiles on it.
            RegisterWizards();
        }

        /// <summary>
        /// Adds the builder of each wizard this program has.
        /// </summary>
        private void RegisterWizards()
        {
            // Registrations store lambdas, so every CreateWizard call builds a new wizard with new
            // pages and view models.
            Register(ProjectType.etsGeneral, () => CreatePreferencesWizard(ProjectType.etsGeneral, new GeneralPage(), wizard => new GeneralPageVM(wizard)));
            Register(ProjectType.etsIntegration, () => CreatePreferencesWizard(ProjectType.etsIntegration, new IntegrationPage(), wizard => new IntegrationPageVM(wizard)));
            Register(ProjectType.etgConnectivityPrefs, () => CreatePreferencesWizard(ProjectType.etgConnectivityPrefs, new ProxyPage(), wizard => new ProxyPageVM(wizard)));
            Register(ProjectType.etsConfirmations, () => CreatePreferencesWizard(ProjectType.etsConfirmations, new ConfirmationsPage(), wizard => new ConfirmationsPageVM(wizard)));
            Register(ProjectType.etsCustomisedFolderPreferenced, () => CreatePreferencesWizard(ProjectType.etsCustomisedFolderPreferenced, new DefaultImageSavePathPage(), wizard => new DefaultImageSavePathPageVM(wizard)));
            // The scan wizard has a single page.
            Register(ProjectType.ImageCatalogAddItem, () =>
            {
                var wizard = new ScanThisPCWizard();
                wizard.AddPage(new ScanThisPCPage(), new ScanThisPCVM(wizard));
                return wizard;
            });
            // Both mount types share one page; the wizard is built with the type it was opened as.
            Register(ProjectType.AdvancedMount, () => CreateMountWizard(ProjectType.AdvancedMount));
            Register(ProjectType.WinExplorerMount, () => CreateMountWizard(ProjectType.WinExplorerMount));
            // New and edit share the same two-page wizard, told apart by wizardType.
            Register(ProjectType.NewBackup, () => CreateBackupWizard(ProjectType.NewBackup));
            Register(ProjectType.EditBackup, () => CreateBackupWizard(ProjectType.EditBackup));
            // Both writable ROM types share one page.
            Register(ProjectType.WritableROM, () => CreateWritableRomWizard(ProjectType.WritableROM));
            Register(ProjectType.VirtualWritableROM, () => CreateWritableRomWizard(ProjectType.VirtualWritableROM));
        }

        private static DTWizardBase CreateMountWizard(ProjectType wizardType)
        {
            var wizard = new AdvancedMountWizard(wizardType);
            wizard.AddPage(new AdvancedMountPage(), new AdvancedMountPageVM(wizard));
            return wizard;
        }

        /// <summary>
        /// Page 0 the task, page 1 its schedule.
        /// </summary>
        private static DTWizardBase CreateBackupWizard(ProjectType wizardType)
        {
            var wizard = new BackupWizard(wizardType);
            wizard.AddPage(new BackupTaskPage(), new BackupTaskPageVM(wizard));
            wizard.AddPage(new BackupSchedulePage(), new BackupSchedulePageVM(wizard));
            return wizard;
        }

        private static DTWizardBase CreateWritableRomWizard(ProjectType wizardType)
        {
            var wizard = new WritebleROMWizard(wizardType);
            wizard.AddPage(new WritableRomPage(), new WritableRomPageVM(wizard));
            return wizard;
        }

        /// <summary>
        /// A preferences wizard of one page, whose Next button applies the page.
        /// </summary>
        private static DTWizardBase CreatePreferencesWizard(ProjectType wizardType, UserControl view, Func<DTWizardBase, PreferencesPageBase> createPage)
        {
            // The apply action casts each page to PreferencesPageBase; createPage always returns
            // one, so the cast holds.
            var wizard = new PreferencesPageWizard(wizardType, page => ((PreferencesPageBase)page).Apply());
            // The page view model is built from the wizard it belongs to, so the wizard has to
            // exist first.
            wizard.AddPage(view, createPage(wizard));
            return wizard;
        }

        protected void Register(ProjectType wizardType, Func<DTWizardBase> builder)
        {
            _builders[wizardType] = builder;
        }

        /// <summary>
        /// True when this program has a wizard of wizardType, so a tile can offer it.
        /// </summary>
        public bool CanCreateWizard(ProjectType wizardType)
        {
            // Only registered types count; a type in ProjectType without a builder gives false.
            return _builders.ContainsKey(wizardType);
        }

        public DTWizardBase CreateWizard(ProjectType wizardType)
        {
            Func<DTWizardBase> builder;
            // A type without a builder gives null rather than throwing.
            return _builders.TryGetValue(wizardType, out builder) ? builder() : null;
        }
    }
}
