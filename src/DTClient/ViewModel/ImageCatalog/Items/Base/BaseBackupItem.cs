using System;
using System.Collections.Generic;
using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.ViewModel.ImageCatalog.Items.Base
{
    /// <summary>
    /// A row of the backup task list: what is copied, where to, when, and how the last and the
    /// current run went.
    /// </summary>
    public abstract class BaseBackupItem : ItemModel
    {
        private string _sourceName;
        private string _destinationPath;
        private ulong _lastTryBackupTime;
        private long _frequency;
        private DateTime _startDateTime;
        private string _displayStartDateTime;
        private int _taskCurrentStatus;
        private int _lastTaskStatus;
        private int _backupProgress;

        protected BaseBackupItem()
        {
            itemType = ItemType.Backup;
            SourceList = new List<string>();
        }

        /// <summary>
        /// The source names joined by "; ".
        /// </summary>
        public string SourceName
        {
            get { return _sourceName; }
            set { _sourceName = value; OnPropertyChanged("SourceName"); }
        }

        /// <summary>
        /// The source paths.
        /// </summary>
        public List<string> SourceList { get; private set; }

        public string DestinationPath
        {
            get { return _destinationPath; }
            set { _destinationPath = value; OnPropertyChanged("DestinationPath"); }
        }

        /// <summary>
        /// Milliseconds since 1970 UTC of the last run.
        /// </summary>
        public ulong LastTryBackupTime
        {
            get { return _lastTryBackupTime; }
            set { _lastTryBackupTime = value; OnPropertyChanged("LastTryBackupTime"); }
        }

        /// <summary>
        /// Minutes between runs.
        /// </summary>
        public long Frequency
        {
            get { return _frequency; }
            set { _frequency = value; OnPropertyChanged("Frequency"); }
        }

        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set { _startDateTime = value; OnPropertyChanged("StartDateTime"); }
        }

        public string DisplayStartDateTime
        {
            get { return _displayStartDateTime; }
            set { _displayStartDateTime = value; OnPropertyChanged("DisplayStartDateTime"); }
        }

        public int TaskCurrentStatus
        {
            get { return _taskCurrentStatus; }
            set { _taskCurrentStatus = value; OnPropertyChanged("TaskCurrentStatus"); }
        }

        public int LastTaskStatus
        {
            get { return _lastTaskStatus; }
            set
            {
                _lastTaskStatus = value;
                OnPropertyChanged("LastTaskStatus");
                OnPropertyChanged("LastStatusText");
            }
        }

        /// <summary>
        /// Percent done of the current run.
        /// </summary>
        public int BackupProgress
        {
            get { return _backupProgress; }
            set { _backupProgress = value; OnPropertyChanged("BackupProgress"); }
        }

        /// <summary>
        /// The error of the last run, empty when it succeeded.
        /// </summary>
        public string LastStatusText
        {
            get { return GetErrorIfOtherLastStatus(); }
        }

        protected virtual string GetErrorIfOtherLastStatus()
        {
            return "";
        }
    }
}
