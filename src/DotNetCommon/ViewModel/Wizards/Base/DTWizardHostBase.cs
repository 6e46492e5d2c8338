using System.Collections.Generic;
using System.Collections.Specialized;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// Keeps the wizards created so far, one per type, and the one shown now. Wizards are built by
    /// BaseApp.WizardViewFactory on first use.
    /// </summary>
    public abstract class DTWizardHostBase : NotifyPropertyChangedObject
    {
        protected Dictionary<ProjectType, DTWizardBase> _wizards;
        private DTWizardBase _currentWizard;

        protected DTWizardHostBase()
        {
            CreateWizards();
        }

        /// <summary>
        /// Sets up the (empty) wizard map.
        /// </summary>
        protected abstract void CreateWizards();

        public Dictionary<ProjectType, DTWizardBase> Wizards
        {
            get { return _wizards; }
        }

        public DTWizardBase CurrentWizard
        {
            get { return _currentWizard; }
            set
            {
                if (_currentWizard == value)
                    return;
                _currentWizard = value;
                OnPropertyChanged("CurrentWizard");
            }
        }

        /// <summary>
        /// Builds the wizard of wizardType and keeps it; false when this program has no wizard of
        /// that type.
        /// </summary>
        public bool CreateWizard(ProjectType wizardType, out DTWizardBase wizard)
        {
            wizard = BaseApp.WizardViewFactory == null ? null : BaseApp.WizardViewFactory.CreateWizard(wizardType);
            if (wizard == null)
                return false;
            _wizards[wizardType] = wizard;
            return true;
        }

        /// <summary>
        /// The kept wizard of wizardType, or a new one; null when there is none of that type.
        /// </summary>
        public DTWizardBase GetCurrentOrCreateNewWizard(ProjectType wizardType)
        {
            DTWizardBase wizard;
            if (_wizards.TryGetValue(wizardType, out wizard) && wizard != null)
                return wizard;
            CreateWizard(wizardType, out wizard);
            return wizard;
        }

        public virtual bool ActivateWizard(ProjectType wizardType)
        {
            DTWizardBase wizard = GetCurrentOrCreateNewWizard(wizardType);
            if (wizard == null)
                return false;
            return ActivateWizard(wizard);
        }

        /// <summary>
        /// Makes wizard the current one, shows its current page (the first on its first showing)
        /// and opens the wizard panel. A current wizard that cannot close keeps its place.
        /// </summary>
        public bool ActivateWizard(DTWizardBase wizard)
        {
            if (CurrentWizard != null && CurrentWizard != wizard && !CurrentWizard.CanClose())
                return false;
            if (wizard.CurrentPage == null && wizard.Pages.Count > 0)
            {
                wizard.CurrentPage = wizard.Pages[0];
            }
            CurrentWizard = wizard;
            wizard.OnShowPage(wizard.CurrentPage, null);
            EventAggregator.FireShowWizardPanel();
            return true;
        }

        public void DestroyWizard(DTWizardBase wizard)
        {
            if (wizard == null)
                return;
            wizard.Destroy();
            _wizards.Remove(wizard.WizardType);
            if (CurrentWizard == wizard)
            {
                CurrentWizard = null;
            }
        }

        /// <summary>
        /// Throws the current wizard away, unless it cannot close now.
        /// </summary>
        public void DestroyCurrentWizard()
        {
            if (CurrentWizard != null && CurrentWizard.CanClose())
            {
                DestroyWizard(CurrentWizard);
            }
        }

        #region Wizards started with a file

        public virtual void CreateEditImageWizard(string imagePath, ProjectType wizardType)
        {
            ActivateWizard(wizardType);
        }

        public virtual void CreateBurnWizard(string imagePath)
        {
            ActivateWizard(ProjectType.BurnISOImage);
        }

        public virtual void CreateConvertWizard(StringCollection imagePaths)
        {
            ActivateWizard(ProjectType.ConvertISO2DiscImage);
        }

        public virtual void CreateCreateImageWizard(StringCollection paths)
        {
            ActivateWizard(ProjectType.CreateDataImage);
        }

        public virtual void CreateGrabDiskWizard(string drive)
        {
            ActivateWizard(ProjectType.Grab);
        }

        public virtual void CreateRamWizard(string imagePath)
        {
            ActivateWizard(ProjectType.CreateVirtualRom);
        }

        public virtual void CreateBootableUSBWizard(string imagePath)
        {
            ActivateWizard(ProjectType.CreateBootableUSB);
        }

        #endregion
    }
}
