using System;
using FileTransfer;
using JalraLiaBusServiceLib;

namespace DotNetCommon.Utils.FileTransfer
{
    public static class FileTransferHelper
    {
        /// <summary>
        /// The text shown for a failed transfer or backup task; deviceName names the other side.
        /// Success gives an empty string. With isTransfer false the text speaks of a backup.
        /// </summary>
        public static string GetErrorText(DTError error, string deviceName, bool isTransfer)
        {
            string what = isTransfer ? "The transfer" : "The backup";
            string device = string.IsNullOrEmpty(deviceName) ? "the device" : deviceName;
            switch (error)
            {
                case DTError.Success:
                    return "";
                case DTError.ConnectionFailed:
                    return string.Format("{0} failed: cannot connect to {1}.", what, device);
                case DTError.DeviceNotFound:
                    return string.Format("{0} failed: {1} was not found on the network.", what, device);
                case DTError.AccessDenied:
                    return string.Format("{0} failed: {1} denied access.", what, device);
                case DTError.NotEnoughSpace:
                    return string.Format("{0} failed: not enough free space.", what);
                case DTError.FileNotFound:
                    return string.Format("{0} failed: a source file was not found.", what);
                case DTError.Cancelled:
                    return string.Format("{0} was cancelled.", what);
                default:
                    return string.Format("{0} with {1} failed.", what, device);
            }
        }
    }

    public static class FileTransferUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The task's next start in local time, counted from its last successful run (or now when
        /// it never ran): an interval adds every to it; otherwise the first day on or after it whose
        /// bit is set in days (any day when days is 0) at dailyAt. A task with no schedule gives
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime GetBackupTaskStartDate(TBackupTaskInfo task)
        {
            DateTime from = task.lastSuccTimeBackup == 0 ? DateTime.UtcNow : Epoch.AddMilliseconds(task.lastSuccTimeBackup);
            if (task.every > 0)
                return from.AddMilliseconds(task.every).ToLocalTime();
            if (task.days == 0 && task.dailyAt <= 0)
                return DateTime.MinValue;
            DateTime start = from.Date.AddMilliseconds(task.dailyAt);
            for (int i = 0; i < 8; i++, start = start.AddDays(1))
            {
                // Bit 0 is Monday, bit 6 Sunday, of the local week the wizard chose the days in.
                int bit = ((int)start.ToLocalTime().DayOfWeek + 6) % 7;
                if (start > from && (task.days == 0 || ((task.days >> bit) & 1) == 1))
                    return start.ToLocalTime();
            }
            return DateTime.MinValue;
        }
    }
}
