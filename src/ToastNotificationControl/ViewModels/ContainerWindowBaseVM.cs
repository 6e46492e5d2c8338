using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.ViewModel.BindableBase;
using ToastNotificationControl.Enums;
using ToastNotificationControl.Views;

namespace ToastNotificationControl.ViewModels
{
    /// <summary>
    /// View model of the toast window: keeps the tasks with a view for each and shows the page of
    /// the task that needs the user first (in PageType order). Derived classes choose the pages.
    /// </summary>
    public class ContainerWindowBaseVM : ZBindableBase
    {
        protected string _deviceName;
        private UserControl _currentPage;
        private PageType? _currentPageType;

        public ContainerWindowBaseVM()
        {
            CloseCommand = new RelayCommand<ToastTaskVM>(RemoveTaskItem);
        }

        /// <summary>Closes the task given as the parameter; the task views bind to it.</summary>
        public ICommand CloseCommand { get; }

        public ObservableCollection<ToastTaskVM> Tasks { get; } = new ObservableCollection<ToastTaskVM>();

        /// <summary>The view of each task, in the order of Tasks; the pages list them.</summary>
        public ObservableCollection<UserControl> TaskViews { get; } = new ObservableCollection<UserControl>();

        public UserControl CurrentPage
        {
            get { return _currentPage; }
            private set { SetProperty(ref _currentPage, value, "CurrentPage"); }
        }

        /// <summary>Raised when the last task is gone, so the window hides.</summary>
        public event EventHandler TasksEnded;

        protected void AddTaskItem(ToastTaskVM task)
        {
            UserControl view = CreateTaskView();
            view.DataContext = task;
            Tasks.Add(task);
            TaskViews.Add(view);
        }

        protected void RemoveTaskItem(ToastTaskVM task)
        {
            int index = Tasks.IndexOf(task);
            if (index < 0)
                return;
            Tasks.RemoveAt(index);
            TaskViews.RemoveAt(index);
            RefreshPage();
        }

        protected void RefreshPage()
        {
            if (Tasks.Count == 0)
            {
                _currentPageType = null;
                CurrentPage = null;
                TasksEnded?.Invoke(this, EventArgs.Empty);
                return;
            }
            PageType pageType = Tasks.Min(t => t.PageType);
            bool repeat = pageType == _currentPageType;
            // Only the finish page is asked for again while it stays: one more task has finished.
            if (repeat && pageType != PageType.Finish)
                return;
            _currentPageType = pageType;
            switch (pageType)
            {
                case PageType.Auth: CurrentPage = new AuthPage(); break;
                case PageType.Preparing: CurrentPage = CreatePreparingPage(); break;
                case PageType.Progress: CurrentPage = CreateProgressPage(); break;
                default: CurrentPage = CreateFinishPage(repeat); break;
            }
        }

        /// <summary>
        /// repeat: the finish page is already shown and another task has finished; the page shown is kept.
        /// </summary>
        protected virtual UserControl CreateFinishPage(bool repeat)
        {
            return repeat ? CurrentPage : new FinishPage();
        }

        protected virtual UserControl CreatePreparingPage()
        {
            return new PreparingPage();
        }

        protected virtual UserControl CreateProgressPage()
        {
            return new ProgressPage();
        }

        protected virtual UserControl CreateTaskView()
        {
            return new TaskView();
        }
    }
}
