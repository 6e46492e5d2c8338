using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Structs;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// The backup wizard's first page: the task's name, the folders it copies, the device (from the
    /// bus service's device list) and the folder there.
    /// </summary>
    public class BackupTaskPageVM : BackupPageBaseVM
    {
        private RelayCommand _addSourceCommand;
        private List<NetworkDevice> _devices = new List<NetworkDevice>();

        public BackupTaskPageVM(BackupWizard wizard) : base(wizard)
        {
        }

        public List<NetworkDevice> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// The id of the chosen device; choosing one sets the task's device.
        /// </summary>
        public string DeviceId
        {
            get { return BackupTask == null ? null : BackupTask.DestDevId; }
            set
            {
                foreach (var device in Devices.Where(d => d.Id == value))
                    BackupTask.SetDevice(device);
                OnPropertyChanged();
            }
        }

        public ICommand AddSourceCommand
        {
            get { return _addSourceCommand ?? (_addSourceCommand = new RelayCommand(AddSource)); }
        }

        /// <summary>
        /// Adds a chosen folder as a line of the sources.
        /// </summary>
        private void AddSource()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                string sources = BackupTask.SourcesText.TrimEnd();
                BackupTask.SourcesText = sources.Length == 0 ? dialog.SelectedPath : sources + "\r\n" + dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Reads the devices the service knows; a stopped service gives none.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();
            _devices = NetworkDevicesViewModel.ReadDevices();
            OnPropertyChanged(nameof(Devices));
            OnPropertyChanged(nameof(DeviceId));
        }

        protected override bool IsComplete
        {
            get { return BackupTask.IsTaskComplete; }
        }
    }
}
