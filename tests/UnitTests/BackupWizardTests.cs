using System;
using DotNetCommon.Structs;
using DTClient.ViewModel.ImageCatalog.Items;
using DTClient.ViewModel.Wizards.Pages;
using JalraLiaBusServiceLib;
using Xunit;

namespace UnitTests
{
    // The task record the backup wizard's pages fill and save through the bus service, read back
    // as the backup task list reads it.
    public class BackupWizardTests
    {
        private static BackupTaskRecord NewTask()
        {
            var task = new BackupTaskRecord
            {
                Name = " Photos ",
                SourcesText = "/home/me/Pictures\r\n\r\n/home/me/Docs/\r\n",
                DestinationPath = "/backup",
                Days = 0x15,
                DailyAtText = "10:00",
                StartAfterSave = true
            };
            task.SetDevice(new NetworkDevice(new TNetworkDeviceInfo { Id = "dev7", Name = "Phone", Ip = "127.0.0.1", Port = 9000, devType = 2 }));
            return task;
        }

        [Fact]
        public void NewTask_SavedAndListed()
        {
            var manager = new NetworkDeviceManager();

            manager.SetBackupTask(NewTask().ToTask());

            var row = new NetworkBackupItem(manager.GetBackupTask(0));
            Assert.Equal(1, manager.BackupTaskCount);
            Assert.StartsWith("dev7_", row.GUID);
            Assert.Equal("Photos on Phone", row.Header);
            Assert.Equal("Pictures; Docs", row.SourceName);
            Assert.Equal(new[] { "/home/me/Pictures", "/home/me/Docs/" }, row.SourceList);
            Assert.Equal("/backup", row.DestinationPath);
            Assert.Equal("Mo We Fr at 10:00", row.DisplayFrequency);
            Assert.Equal("After saving", row.DisplayStartDateTime);
            Assert.Equal(2, row.BackupTaskParameters.devType);
            Assert.Equal(1, row.BackupTaskParameters.isEnabled);
        }

        // The record keeps the time in UTC and the days chosen here. West of UTC (the tests run in
        // New York, see UnitTests.runsettings) 21:00 falls on the next day in UTC, and the row still
        // shows 21:00 and the task's next start on its own day.
        [Fact]
        public void LateEveningTask_ShownAtItsLocalTimeAndDay()
        {
            var task = NewTask();
            task.DailyAtText = "21:00";
            task.Days = 0;
            Assert.Equal("Every day at 21:00", new NetworkBackupItem(task.ToTask()).DisplayFrequency);
            task.DailyAtText = "0:00";
            Assert.Equal("Every day at 00:00", new NetworkBackupItem(task.ToTask()).DisplayFrequency);
            task.DailyAtText = "21:00";

            task.Days = 1;
            Assert.Equal(DayOfWeek.Monday, new NetworkBackupItem(task.ToTask()).StartDateTime.DayOfWeek);
        }

        // Editing a listed task keeps its ids, state and history, so saving replaces its record.
        [Fact]
        public void EditedTask_ReplacesItsRecord()
        {
            var manager = new NetworkDeviceManager();
            TBackupTaskInfo saved = NewTask().ToTask();
            saved.isEnabled = 0;
            saved.lastSuccTimeBackup = 1000;
            manager.SetBackupTask(saved);

            var task = BackupTaskRecord.FromItem(new NetworkBackupItem(manager.GetBackupTask(0)));
            Assert.False(task.IsNew);
            Assert.Equal("10:00", task.DailyAtText);
            task.Name = "Documents";
            task.IsInterval = true;
            task.EveryMinutes = "90";
            manager.SetBackupTask(task.ToTask());

            Assert.Equal(1, manager.BackupTaskCount);
            TBackupTaskInfo record = manager.GetBackupTask(0);
            Assert.Equal(saved.baseInfo.bsId, record.baseInfo.bsId);
            Assert.Equal("Documents", record.bsName);
            Assert.Equal(0, record.isEnabled);
            Assert.Equal(1000UL, record.lastSuccTimeBackup);
            Assert.Equal(5400000UL, record.every);
            Assert.Equal(0, record.days);
            Assert.Equal("Documents on Phone", new NetworkBackupItem(record).Header);
        }

        [Theory]
        [InlineData(false, "9:30", "", true)]
        [InlineData(false, "25:00", "", false)]
        [InlineData(true, "", "90", true)]
        [InlineData(true, "", "0", false)]
        [InlineData(true, "", "x", false)]
        public void Schedule_Complete(bool interval, string dailyAt, string every, bool expected)
        {
            var task = new BackupTaskRecord { IsInterval = interval, DailyAtText = dailyAt, EveryMinutes = every };

            Assert.Equal(expected, task.IsScheduleComplete);
        }
    }
}
