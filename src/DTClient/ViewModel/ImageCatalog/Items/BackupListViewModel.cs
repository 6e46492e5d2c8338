using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DotNetCommon.App;
using DTClient.MainWindow;
using DTClient.ViewModel.ImageCatalog.Base;
using DTClient.ViewModel.ImageCatalog.Items.Base;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLiaBusServiceLib;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// The backup task list: a row for each task record of the bus service's network device
    /// manager, read again every few seconds while the list is shown.
    /// </summary>
    public class BackupListViewModel : ListViewModel, IDisposable
    {
        public ItemModel rootItem;

        private readonly DispatcherTimer _refreshTimer;
        private RelayCommand _newTaskCommand;
        private RelayCommand<BaseBackupItem> _editTaskCommand;
        private RelayCommand _enableAllTasksCommand;
        private RelayCommand _disableAllTasksCommand;
        private RelayCommand _removeAllTasksCommand;

        public BackupListViewModel()
        {
            // The root is both the tree node and the list model; its Refresh reads the tasks from
            // the service.
            rootItem = new BackupRootItem(this) { IsRoot = true, IsTreeItem = true, Name = "Backup" };
            ItemsModel = rootItem;
            ParentItemsModel = rootItem;
            // Two seconds between reads; a DispatcherTimer ticks on the thread that created it, so
            // rows are changed on that thread.
            _refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _refreshTimer.Tick += (s, e) => rootItem.Refresh();
        }

        public ICommand NewTaskCommand
        {
            get { return _newTaskCommand ?? (_newTaskCommand = new RelayCommand(NewTask)); }
        }

        public ICommand EnableAllTasksCommand
        {
            get { return _enableAllTasksCommand ?? (_enableAllTasksCommand = new RelayCommand(() => SetAllTasksEnabled(true))); }
        }

        public ICommand DisableAllTasksCommand
        {
            get { return _disableAllTasksCommand ?? (_disableAllTasksCommand = new RelayCommand(() => SetAllTasksEnabled(false))); }
        }

        public ICommand RemoveAllTasksCommand
        {
            get { return _removeAllTasksCommand ?? (_removeAllTasksCommand = new RelayCommand(RemoveAllTasks)); }
        }

        /// <summary>
        /// Opens the new backup task wizard with the list it adds to.
        /// </summary>
        private void NewTask()
        {
            ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateBackupWizard(rootItem.ListChildren);
        }

        /// <summary>
        /// Opens the backup task wizard on a row's task.
        /// </summary>
        public ICommand EditTaskCommand
        {
            get
            {
                // Opens the wizard on the clicked row, passing the same list that a new task is
                // added to.
                return _editTaskCommand ?? (_editTaskCommand = new RelayCommand<BaseBackupItem>(item =>
                    ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateBackupWizard(rootItem.ListChildren, item)));
            }
        }

        private void SetAllTasksEnabled(bool enabled)
        {
            // The rows are read back after the change, so the list shows the flags as the service
            // stored them.
            UseService(manager =>
            {
                foreach (var item in rootItem.ListChildren.OfType<NetworkBackupItem>())
                {
                    // Each task is written back with only isEnabled changed.
                    TBackupTaskInfo task = item.BackupTaskParameters;
                    // The service takes the flag as 1 or 0.
                    task.isEnabled = enabled ? 1 : 0;
                    manager.SetBackupTask(task);
                }
            });
        }

        private void RemoveAllTasks()
        {
            // Nothing is removed unless the user answers Yes.
            if (DTMessageBox.Show(DTLocalization.GetString(526), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            UseService(manager =>
            {
                // Rows are not removed here; the read after the change drops those the service no
                // longer lists.
                foreach (var item in rootItem.ListChildren.OfType<NetworkBackupItem>())
                    manager.RemoveBackupTask(item.DestDevId, item.TaskId);
            });
        }

        /// <summary>
        /// Runs the change on the service and reads the tasks back; a stopped service is reported.
        /// </summary>
        private void UseService(Action<INetworkDeviceManager> change)
        {
            try
            {
                // A COMException means the service stopped; the remaining tasks are then skipped.
                change(BaseDSServiceApp.networkDeviceManager);
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
            }
            // Read back even after a failure, so the list matches what the service reports.
            rootItem.Refresh();
        }

        /// <summary>
        /// The catalog reads the list (UpdateListView) just before it shows it; from then on the
        /// timer reads it again.
        /// </summary>
        public override void OnShow()
        {
            _refreshTimer.Start();
        }

        public override void OnHide()
        {
            // Hiding stops the reads; OnShow starts them again.
            _refreshTimer.Stop();
        }

        public void Dispose()
        {
            // Only the timer needs stopping; nothing else here holds a resource.
            _refreshTimer.Stop();
        }

        /// <summary>
        /// Reads the task records into NetworkBackupItem rows, updating the rows it has.
        /// </summary>
        private void ReadTasks()
        {
            var rows = rootItem.ListChildren;
            try
            {
                var manager = BaseDSServiceApp.networkDeviceManager;
                // Keys seen in this read; rows whose key is not among them are removed after the
                // loop.
                var seen = new System.Collections.Generic.HashSet<string>();
                for (int i = 0; i < manager.BackupTaskCount; i++)
                {
                    TBackupTaskInfo task = manager.GetBackupTask(i);
                    // A row's key joins destination device id and task id, e.g. device "3" and
                    // task "17" give "3_17".
                    string guid = task.baseInfo.bsDestDevId + "_" + task.baseInfo.bsId;
                    seen.Add(guid);
                    // A matching row is updated in place instead of being replaced.
                    var row = rows.OfType<NetworkBackupItem>().FirstOrDefault(r => r.GUID == guid);
                    if (row != null)
                        row.UpdateParameters(task);
                    else
                        rows.Add(new NetworkBackupItem(task) { Parent = rootItem });
                }
                // ToList first, because rows cannot be removed from the collection while it is
                // being enumerated.
                foreach (var gone in rows.OfType<NetworkBackupItem>().Where(r => !seen.Contains(r.GUID)).ToList())
                    rows.Remove(gone);
            }
            catch (COMException)
            {
                // The timer stops so a stopped service is not called every two seconds; showing
                // the list again restarts it.
                _refreshTimer.Stop();
                BaseDSServiceApp.OnServiceStopped();
            }
        }

        private class BackupRootItem : ItemModel
        {
            private readonly BackupListViewModel _list;

            public BackupRootItem(BackupListViewModel list)
            {
                _list = list;
                itemType = ItemType.Backup;
            }

            public override void Refresh()
            {
                _list.ReadTasks();
            }
        }
    }
}
