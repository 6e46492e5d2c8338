using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Base;

namespace DotNetCommon.ViewModel.Wizards.Base
{
    /// <summary>
    /// A wizard: its type, its pages in order and the page shown now. The wizard container shows
    /// CurrentPage with the Next, Previous and main window buttons bound to the commands here.
    /// </summary>
    public class DTWizardBase : NotifyPropertyChangedObject
    {
        private WizardPageViewAndModel _currentPage;
        private RelayCommand _nextCommand;
        private RelayCommand _previousCommand;
        private RelayCommand _mainWindowCommand;
        private RelayCommand _wizardHelpCommand;

        public DTWizardBase(ProjectType wizardType)
        {
            WizardType = wizardType;
            Pages = new List<WizardPageViewAndModel>();
        }

        public ProjectType WizardType { get; private set; }

        public List<WizardPageViewAndModel> Pages { get; private set; }

        public WizardPageViewAndModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage == value)
                    return;
                _currentPage = value;
                OnPropertyChanged("CurrentPage");
            }
        }

        /// <summary>
        /// Adds a page at the end; the view is bound to its model.
        /// </summary>
        public WizardPageViewAndModel AddPage(UserControl view, DTWizardPageBaseVM model)
        {
            var page = new WizardPageViewAndModel(view, model);
            Pages.Add(page);
            return page;
        }

        /// <summary>
        /// Makes page the current page and lets its model fill its fields. previousPage is the page
        /// that was shown before, or null.
        /// </summary>
        public virtual void OnShowPage(WizardPageViewAndModel page, WizardPageViewAndModel previousPage)
        {
            CurrentPage = page;
            if (page != null && page.Model != null)
            {
                page.Model.OnShowPage();
            }
        }

        public ICommand NextCommand
        {
            get { return _nextCommand ?? (_nextCommand = new RelayCommand(MoveNext)); }
        }

        public ICommand PreviousCommand
        {
            get { return _previousCommand ?? (_previousCommand = new RelayCommand(MovePrevious)); }
        }

        /// <summary>
        /// Leaves the wizard panel back to the catalog the wizard belongs to.
        /// </summary>
        public ICommand MainWindowCommand
        {
            get { return _mainWindowCommand ?? (_mainWindowCommand = new RelayCommand(() => EventAggregator.FireHideWizardPanel(this))); }
        }

        public ICommand WizardHelpCommand
        {
            get { return _wizardHelpCommand ?? (_wizardHelpCommand = new RelayCommand(ShowHelp)); }
        }

        /// <summary>
        /// The help page of this wizard; the help portal's start page unless a wizard has its own.
        /// </summary>
        protected virtual string HelpUrl
        {
            get { return "https://help-portal.example/"; }
        }

        protected virtual void ShowHelp()
        {
            SenderGoogleAnalytics.SendMessageEvent("Wizards", WizardType.ToString(), "Help");
            DSUtils.GoUrl(HelpUrl);
        }

        /// <summary>
        /// The Next button: the current page must allow it, then OnNext does the page's step. After
        /// the last page the wizard is left.
        /// </summary>
        public void MoveNext()
        {
            WizardPageViewAndModel page = CurrentPage;
            if (page == null || !page.Model.CanMoveToNextPage())
                return;
            if (!OnNext(page))
                return;
            int index = Pages.IndexOf(page);
            if (index >= 0 && index + 1 < Pages.Count)
            {
                page.Model.SaveFieldStates();
                OnShowPage(Pages[index + 1], page);
            }
            else
            {
                EventAggregator.FireHideWizardPanel(this);
            }
        }

        /// <summary>
        /// The Previous button: the page before, or out of the wizard from its first page.
        /// </summary>
        public void MovePrevious()
        {
            int index = Pages.IndexOf(CurrentPage);
            if (index > 0)
            {
                OnShowPage(Pages[index - 1], CurrentPage);
            }
            else
            {
                EventAggregator.FireWizardTabMoveBack(this);
            }
        }

        /// <summary>
        /// The step of page when Next is pressed; false stays on the page.
        /// </summary>
        protected virtual bool OnNext(WizardPageViewAndModel page)
        {
            return true;
        }

        /// <summary>
        /// A wizard may not close while one of its pages runs an operation.
        /// </summary>
        public virtual bool CanClose()
        {
            return !Pages.Any(p => p.Model is ProgressPageVM && ((ProgressPageVM)p.Model).IsOperationInProgress);
        }

        /// <summary>
        /// Called when the wizard is thrown away.
        /// </summary>
        public virtual void Destroy()
        {
            CurrentPage = null;
        }

        /// <summary>
        /// True when leaving now would lose changes made on the current page.
        /// </summary>
        public virtual bool LeaveConfirmationNeeded()
        {
            return false;
        }

        /// <summary>
        /// Asks whether to save before leaving: Yes leaves with needsSave, No leaves without, Cancel
        /// stays (false).
        /// </summary>
        public virtual bool LeaveConfirmed(out bool needsSave)
        {
            MessageBoxResult result = DTMessageBox.Show(DTLocalization.GetString(9240), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            needsSave = result == MessageBoxResult.Yes;
            return result != MessageBoxResult.Cancel;
        }

        /// <summary>
        /// Leaving with the save asked for: the current page's Next step is done.
        /// </summary>
        public virtual void OnLeaveWithAction()
        {
            MoveNext();
        }
    }
}
