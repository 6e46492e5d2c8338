/*
 * Describes one launchable wizard entry for the Home view: its wizard type, a localized name and
 * description, and a command that opens it. The first constructor derives the name and description
 * string keys from the wizard type. The second takes the texts directly, plus an optional custom
 * action. When the command runs, a custom action, if set, replaces wizard activation entirely.
 * Otherwise the host activates the wizard by type and the new current page is told it is being
 * shown.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.ViewModel.BindableBase;
using DTClient.MainWindow;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using System;
using System.Windows.Input;

namespace DTClient.MainWindow
{
    public class FilteredWizard : ZBindableBase
    {
        public FilteredWizard(ProjectType projectType, DTLiteUltraWizardHost wizardHost)
        {
            _projectType = projectType;
            _wizardHost = wizardHost;
            WizardName = new Localizable(EngineHelper.GetWizardPageSmallNameStrigConstByWizardType(projectType));
            WizardDescription = new Localizable(EngineHelper.GetWizardPageDescriptionStrigConstByWizardType(projectType));
        }

        public FilteredWizard(ProjectType projectType, DTLiteUltraWizardHost wizardHost, Localizable name,
            Localizable description, Action action)
        {
            _projectType = projectType;
            _wizardHost = wizardHost;
            WizardName = name;
            WizardDescription = description;
            CustomAction = action;
        }

        public Localizable WizardName { get; set; }
        public Localizable WizardDescription { get; set; }
        private readonly ProjectType _projectType;

        public ProjectType ProjectType
        {
            get { return _projectType; }
        }

        /// <summary>
        /// Public and settable after construction; whatever it holds when the command runs decides
        /// the path taken.
        /// </summary>
        public Action CustomAction;

        private RelayCommand _launchCommand;

        public ICommand LaunchCommand
        {
            get
            {
                // Created on first read, so every binding gets the same command object.
                if (_launchCommand == null)
                    _launchCommand = new RelayCommand(() =>
                    {
                        if (CustomAction != null)
                        {
                            CustomAction.Invoke();
                            return;
                        }
                        // A wizard that does not open (its licence check refused it, or the
                        // current one cannot close) shows no page.
                        if (!_wizardHost.ActivateWizard(_projectType))
                            return;
                        // The current page must be a ViewModelPair whose Model is the page view
                        // model; any other type makes this cast throw.
                        var pageVM = (ViewModelPair<System.Windows.Controls.UserControl, DTWizardPageBaseVM>)_wizardHost.CurrentWizard.CurrentPage;
                        pageVM.Model.OnShowPage();
                    });
                return _launchCommand;
            }
        }
        private DTLiteUltraWizardHost _wizardHost;
    }
}
