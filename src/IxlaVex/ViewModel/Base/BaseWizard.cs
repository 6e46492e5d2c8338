using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JalraLia.NET.Common.Utils.Clases;

namespace IxlaVex.ViewModel.Base
{
    /// <summary>
    /// Holds the wizard's pages in order, the page on screen and the history that Back walks.
    /// </summary>
    internal abstract class BaseWizard : NotifyPropertyChangedObject
    {
        protected readonly ObservableCollection<WizardPageViewAndModel> pages = new ObservableCollection<WizardPageViewAndModel>();
        protected readonly Stack<WizardPageViewAndModel> _history = new Stack<WizardPageViewAndModel>();
        private WizardPageViewAndModel _currentPage;

        public ObservableCollection<WizardPageViewAndModel> Pages => pages;

        /// <summary>
        /// Setting it only switches the page on screen; history and OnShowPage are the caller's.
        /// </summary>
        public WizardPageViewAndModel CurrentPage
        {
            get => _currentPage;
            set
            {
                if (value == _currentPage) return;
                _currentPage = value;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }

        public bool CanGoBack => _history.Count > 0;

        /// <summary>
        /// Creates the pages and shows the first one. Page models take the wizard's Instance, so
        /// this runs once Instance is assigned.
        /// </summary>
        public void Start()
        {
            pages.Clear();
            _history.Clear();
            CreatePages();
            CurrentPage = null;
            if (pages.Count > 0) NavigateTo(pages[0].Model.PageName);
        }

        protected virtual void CreatePages()
        {
        }

        public WizardPage GetPage(string name)
        {
            return pages.FirstOrDefault(p => p.Model.PageName == name)?.Model;
        }

        /// <summary>
        /// A page whose OnShowPage returns false is not shown (it may have navigated on itself).
        /// </summary>
        public void NavigateTo(string name)
        {
            WizardPageViewAndModel to = pages.FirstOrDefault(p => p.Model.PageName == name);
            if (to == null) return;

            WizardPageViewAndModel from = CurrentPage;
            if (!to.Model.OnShowPage(from?.Model.PageName)) return;

            // Leaving a page at work (its Cancel is off: the install) ends the history, so Back
            // never returns to it or past it.
            if (from != null && !from.Model.CancelCommand.CanExecute(null)) _history.Clear();
            else if (from != null && from != to) _history.Push(from);
            CurrentPage = to;
        }

        public void GoBack()
        {
            if (_history.Count > 0) CurrentPage = _history.Pop();
        }
    }
}
