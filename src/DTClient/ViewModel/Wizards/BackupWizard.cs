using System.Runtime.InteropServices;
using DotNetCommon.App;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow;
using DTClient.ViewModel.ImageCatalog.Items;
using DTClient.ViewModel.Wizards.Pages;
using DotNetCommon.Structs;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The backup task wizard (NewBackup, EditBackup): a new task for a network device, or an
    /// existing local or network task to edit. Page 0 is the task, page 1 its schedule, whose Next
    /// saves the task record through the bus service and shows the backup task list.
    /// </summary>
    public class BackupWizard : DTWizardBase
    {
        public BackupWizard(ProjectType wizardType) : base(wizardType)
        {
            BackupTask = new BackupTaskRecord();
        }

        /// <summary>
        /// The task the pages edit.
        /// </summary>
        public BackupTaskRecord BackupTask { get; private set; }

        public void SetNetworkDevice(NetworkDevice device)
        {
            BackupTask.SetDevice(device);
        }

        public void SetBackupItem(BackupItem backupItem)
        {
            BackupTask = BackupTaskRecord.FromItem(backupItem);
        }

        /// <summary>
        /// False when there is no task to edit.
        /// </summary>
        public bool SetNetworkBackupItem(NetworkBackupItem backupItem)
        {
            if (backupItem == null)
                return false;
            BackupTask = BackupTaskRecord.FromItem(backupItem);
            return true;
        }

        /// <summary>
        /// The last page saves the task; the backup task list is then shown, which reads the records
        /// again and closes this wizard. A stopped service keeps the page.
        /// </summary>
        protected override bool OnNext(WizardPageViewAndModel page)
        {
            if (Pages.IndexOf(page) < Pages.Count - 1)
                return true;
            try
            {
                BaseDSServiceApp.networkDeviceManager.SetBackupTask(BackupTask.ToTask());
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
                return false;
            }
            DTLiteUltraMainWindowVM.Instance.ShowBackupTasks();
            return false;
        }
    }
}
