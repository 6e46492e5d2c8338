using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using JalraLia.NET.Common.Utils.Clases;
using JalraLiaBusServiceLib;
using DotNetCommon.Structs;
using DTClient.ViewModel.ImageCatalog.Items;
using DTClient.ViewModel.ImageCatalog.Items.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// The backup task the backup wizard edits: its name, the folders it copies (one a line), the
    /// device and folder it copies them to, and its schedule, either an interval in minutes or a
    /// time of day (local, "HH:mm") on the days of a mask (bit 0 Monday; none is every day).
    /// ToTask gives the bus service's record, read back the way NetworkBackupItem reads it.
    /// </summary>
    public class BackupTaskRecord : NotifyPropertyChangedObject
    {
        private const long DayMilliseconds = 86400000;

        // The record edited: its ids, state and run history are kept.
        private TBackupTaskInfo _task = new TBackupTaskInfo { isEnabled = 1 };
        private string _name = "";
        private string _sourcesText = "";
        private string _destDevId;
        private string _connDeviceInfo;
        private string _destinationPath = "";
        private bool _isInterval;
        private string _everyMinutes = "60";
        private int _days;
        private string _dailyAtText = "12:00";
        private bool _startAfterSave;

        /// <summary>
        /// The task of a backup task row: a network row's record, or the name, sources and
        /// destination of a row of this computer as a new task.
        /// </summary>
        public static BackupTaskRecord FromItem(BaseBackupItem item)
        {
            var record = new BackupTaskRecord
            {
                Name = item.Name ?? "",
                SourcesText = string.Join(Environment.NewLine, item.SourceList),
                DestinationPath = item.DestinationPath ?? ""
            };
            var networkItem = item as NetworkBackupItem;
            if (networkItem == null)
                return record;
            TBackupTaskInfo task = networkItem.BackupTaskParameters;
            record._task = task;
            record._destDevId = task.baseInfo.bsDestDevId;
            record._connDeviceInfo = task.bsConnDeviceInfo;
            record.IsInterval = task.every > 0;
            if (task.every > 0)
                record.EveryMinutes = (task.every / 60000).ToString();
            record.Days = task.days;
            if (task.dailyAt > 0 || task.days > 0)
            {
                // dailyAt is UTC; the page shows the local time, to the minute.
                long local = (task.dailyAt + UtcOffset() + DayMilliseconds) % DayMilliseconds;
                record.DailyAtText = TimeSpan.FromMinutes(Math.Round(local / 60000.0) % 1440).ToString(@"hh\:mm");
            }
            record.StartAfterSave = task.isStartAfterSave == 1;
            return record;
        }

        /// <summary>
        /// A task without an id yet: saving it adds a record. The device of a saved task is part
        /// of its key, so it is chosen only for a new task.
        /// </summary>
        public bool IsNew
        {
            get { return string.IsNullOrEmpty(_task.baseInfo.bsId); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(); }
        }

        public string SourcesText
        {
            get { return _sourcesText; }
            set { _sourcesText = value; OnPropertyChanged(); }
        }

        private List<string> Sources
        {
            get
            {
                return (SourcesText ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            }
        }

        public string DestDevId
        {
            get { return _destDevId; }
        }

        /// <summary>
        /// The device the task copies to; its name is what the task row shows.
        /// </summary>
        public void SetDevice(NetworkDevice device)
        {
            _destDevId = device.Id;
            _task.devType = device.DevType;
            _connDeviceInfo = new JObject { ["name"] = device.Name, ["ip"] = device.Ip, ["port"] = device.Port }.ToString(Formatting.None);
            OnPropertyChanged("DestDevId");
        }

        public string DestinationPath
        {
            get { return _destinationPath; }
            set { _destinationPath = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True: the task runs every EveryMinutes; false: at DailyAtText on Days.
        /// </summary>
        public bool IsInterval
        {
            get { return _isInterval; }
            set
            {
                _isInterval = value;
                OnPropertyChanged();
                OnPropertyChanged("IsDaily");
            }
        }

        public bool IsDaily
        {
            get { return !IsInterval; }
            set { IsInterval = !value; }
        }

        public string EveryMinutes
        {
            get { return _everyMinutes; }
            set { _everyMinutes = value; OnPropertyChanged(); }
        }

        public int Days
        {
            get { return _days; }
            set { _days = value; OnPropertyChanged(); }
        }

        public string DailyAtText
        {
            get { return _dailyAtText; }
            set { _dailyAtText = value; OnPropertyChanged(); }
        }

        public bool StartAfterSave
        {
            get { return _startAfterSave; }
            set { _startAfterSave = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The first page is complete with a name, a folder, a device and a destination folder.
        /// </summary>
        public bool IsTaskComplete
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Name) && Sources.Count > 0 && !string.IsNullOrEmpty(DestDevId)
                    && !string.IsNullOrWhiteSpace(DestinationPath);
            }
        }

        /// <summary>
        /// The schedule is complete with a positive interval, or with a valid time of day.
        /// </summary>
        public bool IsScheduleComplete
        {
            get
            {
                long minutes;
                TimeSpan time;
                return IsInterval ? long.TryParse(EveryMinutes, out minutes) && minutes > 0 : TryGetDailyAt(out time);
            }
        }

        private bool TryGetDailyAt(out TimeSpan time)
        {
            DateTime parsed;
            bool valid = DateTime.TryParseExact((DailyAtText ?? "").Trim(), new[] { "H:mm", "HH:mm" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed);
            time = parsed.TimeOfDay;
            return valid;
        }

        /// <summary>
        /// The bus service's record of the task; a new task gets its id and this computer as its
        /// source device.
        /// </summary>
        public TBackupTaskInfo ToTask()
        {
            TBackupTaskInfo task = _task;
            if (IsNew)
                task.baseInfo.bsId = Guid.NewGuid().ToString("N");
            if (string.IsNullOrEmpty(task.baseInfo.bsSourceDevId))
                task.baseInfo.bsSourceDevId = Environment.MachineName;
            task.baseInfo.bsDestDevId = DestDevId;
            task.bsName = Name.Trim();
            task.bsConnDeviceInfo = _connDeviceInfo;

            List<string> sources = Sources;
            var sourceMap = new JObject { ["count"] = sources.Count.ToString() };
            for (int i = 0; i < sources.Count; i++)
            {
                string name = Path.GetFileName(sources[i].TrimEnd('\\', '/'));
                sourceMap[i.ToString()] = new JObject { ["name"] = string.IsNullOrEmpty(name) ? sources[i] : name, ["path"] = sources[i] };
            }
            task.bsSource = sourceMap.ToString(Formatting.None);
            task.bsDestination = new JObject { ["path"] = DestinationPath.Trim() }.ToString(Formatting.None);

            TimeSpan time;
            if (IsInterval)
            {
                task.every = ulong.Parse(EveryMinutes) * 60000;
                task.days = 0;
                task.dailyAt = 0;
            }
            else if (TryGetDailyAt(out time))
            {
                task.every = 0;
                task.days = Days;
                // The record keeps the time of day in UTC.
                task.dailyAt = (int)((((long)time.TotalMilliseconds - UtcOffset()) % DayMilliseconds + DayMilliseconds) % DayMilliseconds);
            }
            task.isStartAfterSave = StartAfterSave ? 1 : 0;
            return task;
        }

        private static long UtcOffset()
        {
            return (long)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMilliseconds;
        }
    }
}
