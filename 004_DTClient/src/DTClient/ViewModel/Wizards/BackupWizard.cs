using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.ViewModel.ImageCatalog.Items;
using DotNetCommon.Structs;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The backup task wizard (NewBackup, EditBackup): a new task for a network device, or an
    /// existing local or network task to edit.
    /// </summary>
    public class BackupWizard : DTWizardBase
    {
        public BackupWizard(ProjectType wizardType) : base(wizardType)
        {
        }

        public NetworkDevice? NetworkDevice { get; private set; }
        public BackupItem BackupItem { get; private set; }
        public NetworkBackupItem NetworkBackupItem { get; private set; }

        public void SetNetworkDevice(NetworkDevice device)
        {
            NetworkDevice = device;
            OnPropertyChanged("NetworkDevice");
        }

        public void SetBackupItem(BackupItem backupItem)
        {
            BackupItem = backupItem;
            NetworkBackupItem = null;
            OnPropertyChanged("BackupItem");
        }

        /// <summary>
        /// False when there is no task to edit.
        /// </summary>
        public bool SetNetworkBackupItem(NetworkBackupItem backupItem)
        {
            if (backupItem == null)
                return false;
            NetworkBackupItem = backupItem;
            BackupItem = null;
            OnPropertyChanged("NetworkBackupItem");
            return true;
        }
    }
}
