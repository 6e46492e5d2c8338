/*
 * Backup-list item built from a TBackupTaskInfo whose string fields hold serialized maps.
 * UpdateParameters unpacks those maps into source names and paths, a destination path, an
 * identifier, schedule text and start text, and calling it again with a newer task refreshes every
 * derived value. The constructor subscribes to language and theme changes so that text and icon
 * bindings are rebuilt from the stored task. Header and the error text read the connected device's
 * name from the task again on each request.
 */
using System;
using System.Windows;
using System.Windows.Media;
using JalraLia.NET.Common.Localization;
using JalraLiaBusServiceLib;
using DotNetCommon.Utils;
using DotNetCommon.Utils.FileTransfer;
using DTClient.Themes;
using DTClient.ViewModel.ImageCatalog.Items.Base;
using FileTransfer;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    public class NetworkBackupItem : BaseBackupItem
    {
        public TBackupTaskBaseInfo BaseInfo;

        private string _displayFrequency;

        public NetworkBackupItem(TBackupTaskInfo task)
        {
            // Day names and format strings are localized, so the schedule text is rebuilt from the
            // stored task and Header is re-raised on each language change.
            TranslationManager.Instance.LanguageChanged += (s, a) =>
            {
                UpdateFrequency(BackupTaskParameters.days, BackupTaskParameters.dailyAt, BackupTaskParameters.every);
                OnPropertyChanged("Header");
            };
            ThemeManager.Instance.OnThemeChanged += () => OnPropertyChanged("BigIcon");
            UpdateParameters(task);
        }

        public string SourceDevId { get; set; }
        public string DestDevId { get; set; }
        public string TaskId { get; set; }
        public TBackupTaskInfo BackupTaskParameters { get; set; }

        /// <summary>
        /// Maps the numeric device type to a theme resource key, and any value other than iOS, Mac
        /// or PC falls back to the Android icon; TryFindResource yields null when the key is
        /// absent, and the cast then gives null.
        /// </summary>
        public ImageSource BigIcon
        {
            get
            {
                string resourceKey;
                switch ((NetDeviceType)BackupTaskParameters.devType)
                {
                    case NetDeviceType.IOS:
                        resourceKey = "IcoIOSDevice";
                        break;
                    case NetDeviceType.MAC:
                        resourceKey = "IcoMACDevice";
                        break;
                    case NetDeviceType.PC:
                        resourceKey = "IcoPCDevice";
                        break;
                    default:
                        resourceKey = "IcoAndroidDevice";
                        break;
                }
                return Application.Current.TryFindResource(resourceKey) as ImageSource;
            }
        }

        public string DisplayFrequency
        {
            get { return _displayFrequency; }
            set
            {
                if (_displayFrequency == value)
                    return;
                _displayFrequency = value;
                OnPropertyChanged("DisplayFrequency");
            }
        }

        public override string Header
        {
            get
            {
                // Parsed afresh on every read; the format receives the task name and the device
                // name stored under the name key.
                SerializableMap deviceInfo = new SerializableMap();
                deviceInfo.LoadMap(BackupTaskParameters.bsConnDeviceInfo);
                string deviceName;
                deviceInfo.GetValue("name", out deviceName);
                return string.Format(DTLocalization.GetString(6560), Name, deviceName);
            }
        }

        protected override string GetErrorIfOtherLastStatus()
        {
            SerializableMap deviceInfo = new SerializableMap();
            deviceInfo.LoadMap(BackupTaskParameters.bsConnDeviceInfo);
            string deviceName;
            deviceInfo.GetValue("name", out deviceName);
            return FileTransferHelper.GetErrorText((DTError)BackupTaskParameters.lastStatusErr, deviceName, false);
        }

        public void UpdateParameters(TBackupTaskInfo task)
        {
            BackupTaskParameters = task;
            SourceDevId = task.baseInfo.bsSourceDevId;
            DestDevId = task.baseInfo.bsDestDevId;
            TaskId = task.baseInfo.bsId;
            BaseInfo = task.baseInfo;
            Name = task.bsName;
            // Joins destination device id and task id, e.g. D1 and 7 give D1_7.
            GUID = task.baseInfo.bsDestDevId + "_" + task.baseInfo.bsId;

            // Reset before refilling, so repeated updates do not pile up entries.
            SourceName = "";
            SourceList.Clear();

            SerializableMap sources = new SerializableMap();
            sources.LoadMap(task.bsSource);
            string countStr;
            sources.GetValue("count", out countStr);
            int count = 0;
            // A missing count converts to 0, and non-numeric text throws and is swallowed, so in
            // both cases no sources are read.
            try
            {
                count = Convert.ToInt32(countStr);
            }
            catch (Exception)
            {
            }

            // Each source is stored under its index as key and is itself a serialized map; paths
            // go to SourceList and names are joined, e.g. Photos and Docs give Photos; Docs.
            for (int i = 0; i < count; i++)
            {
                string sourceStr;
                sources.GetValue(i.ToString(), out sourceStr);
                // Empty slots are skipped; the separator goes only between names added.
                if (string.IsNullOrEmpty(sourceStr))
                    continue;

                SerializableMap source = new SerializableMap();
                source.LoadMap(sourceStr);
                string sourceName;
                source.GetValue("name", out sourceName);
                string sourcePath;
                source.GetValue("path", out sourcePath);

                SourceList.Add(sourcePath);
                if (SourceName != "")
                    SourceName += "; ";
                SourceName += sourceName;
            }

            SerializableMap destination = new SerializableMap();
            destination.LoadMap(task.bsDestination);
            string destinationPath;
            destination.GetValue("path", out destinationPath);
            DestinationPath = destinationPath;

            LastTryBackupTime = task.lastTryTimeBackup;
            UpdateFrequency(task.days, task.dailyAt, task.every);
            UpdateStartDateTime(task);
            TaskCurrentStatus = task.currStatus;
            LastTaskStatus = task.lastStatus;
            BackupProgress = task.currPercentage;
        }

        private void UpdateStartDateTime(TBackupTaskInfo task)
        {
            StartDateTime = FileTransferUtils.GetBackupTaskStartDate(task);
            // The date is shown only when it lies in the future and the task is not still waiting
            // for its first run after saving (no successful backup yet and start-after-save set);
            // otherwise a localized placeholder is shown.
            bool waitsForFirstRunAfterSave = task.lastSuccTimeBackup == 0 && task.isStartAfterSave == 1;
            if (!waitsForFirstRunAfterSave && StartDateTime > DateTime.Now)
                DisplayStartDateTime = StartDateTime.ToString();
            else
                DisplayStartDateTime = DTLocalization.GetString(6553);
        }

        private void UpdateFrequency(int days, int dailyAt, ulong every)
        {
            // dailyAt arrives in UTC milliseconds since midnight; adding the local offset and wrapping
            // into one day turns it into local time, e.g. 3600000 (01:00 UTC) at UTC+2 gives
            // 10800000, 03:00, and at UTC-5 gives 72000000, 20:00. Whether a time is set is read
            // before that, since local midnight wraps to 0.
            bool hasDailyTime = dailyAt > 0;
            int utcOffset = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMilliseconds;
            dailyAt = (dailyAt + utcOffset + 86400000) % 86400000;

            // days is a weekday bitmask in which bit 0 picks the first name, e.g. 5 sets bits 0
            // and 2 and, with the fallback names, gives Mo We followed by the time; the localized
            // list must split into exactly seven names, or the fallback is used.
            if (days > 0)
            {
                DisplayFrequency = "";
                string[] dayNames = DTLocalization.GetString(3542).Split(',');
                if (dayNames.Length != 7)
                    dayNames = new[] { "Mo", "Tu", "We", "Th", "Fr", "Sa", "Su" };

                for (int day = 0; day < 7; day++)
                {
                    if (((days >> day) & 1) == 1)
                        DisplayFrequency = DisplayFrequency + dayNames[day] + " ";
                }

                // Frequency counts minutes; 1440 marks a once-a-day schedule.
                Frequency = 1440;
                DateTime time = DateTime.Today.AddMilliseconds(dailyAt);
                DisplayFrequency += string.Format(DTLocalization.GetString(6554), time.ToString("HH:mm"));
            }

            // With no weekdays set, a daily time gives plain daily text; a time of 0 counts as
            // unset.
            if (hasDailyTime && days == 0)
            {
                DateTime time = DateTime.Today.AddMilliseconds(dailyAt);
                DisplayFrequency = string.Format(DTLocalization.GetString(6555), time.ToString("HH:mm"));
                Frequency = 1440;
            }

            // A repeat interval in milliseconds overrides any text set above, e.g. 5400000 becomes
            // 90 minutes; when days, dailyAt and every are all zero, neither DisplayFrequency nor
            // Frequency changes.
            if (every > 0)
            {
                Frequency = (long)every / 1000 / 60;
                DisplayFrequency = GetDisplayFrequency();
            }
        }

        private string GetDisplayFrequency()
        {
            // Under an hour shows minutes only. From a day up it shows whole days plus leftover
            // whole hours and drops leftover minutes, e.g. 3000 gives 2 days 2 hours and 1470
            // gives just 1 day. Otherwise it shows hours plus leftover minutes, e.g. 90 gives 1
            // hour 30 minutes.
            if (Frequency < 60)
                return string.Format(DTLocalization.GetString(6117), Frequency);

            long daysCount = Frequency / 1440;
            string result;
            if (daysCount > 0)
            {
                long hoursLeft = Frequency % 1440 / 60;
                result = string.Format(DTLocalization.GetString(6122), daysCount);
                if (hoursLeft > 0)
                    result = result + " " + string.Format(DTLocalization.GetString(6124), hoursLeft);
                return result;
            }

            long hoursCount = Frequency / 60;
            result = string.Format(DTLocalization.GetString(6123), hoursCount);
            long minutesLeft = Frequency % 60;
            if (minutesLeft > 0)
                result = result + " " + string.Format(DTLocalization.GetString(6125), minutesLeft);
            return result;
        }
    }
}
