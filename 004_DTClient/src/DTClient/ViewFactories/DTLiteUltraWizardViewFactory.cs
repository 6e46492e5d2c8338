using System;
using System.Collections.Generic;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewFactories
{
    /// <summary>
    /// Builds the client's wizards with their pages, one builder per wizard type. A type without a
    /// builder has no wizard in this program: CreateWizard gives null for it.
    /// </summary>
    public class DTLiteUltraWizardViewFactory : IWizardViewFactory
    {
        private readonly Dictionary<ProjectType, Func<DTWizardBase>> _builders = new Dictionary<ProjectType, Func<DTWizardBase>>();

        public DTLiteUltraWizardViewFactory()
        {
            RegisterWizards();
        }

        /// <summary>
        /// Adds the builder of each wizard this program has.
        /// </summary>
        private void RegisterWizards()
        {
        }

        protected void Register(ProjectType wizardType, Func<DTWizardBase> builder)
        {
            _builders[wizardType] = builder;
        }

        public bool CanCreateWizard(ProjectType wizardType)
        {
            return _builders.ContainsKey(wizardType);
        }

        public DTWizardBase CreateWizard(ProjectType wizardType)
        {
            Func<DTWizardBase> builder;
            return _builders.TryGetValue(wizardType, out builder) ? builder() : null;
        }
    }
}
