using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using DotNetCommon.Utils;
using DTClient.ViewModel.ImageCatalog.Items;
using EngineLib;
using JalraLia.NET.Common.Utils;
using JalraLiaBusServiceLib;
using Xunit;

namespace UnitTests
{
    // The catalog's engine-side work through its items: the engine is process-wide, so these run
    // with the other tests that replace it, one at a time, each on a fresh engine stand-in.
    [Collection("Engine")]
    public class ImageCatalogTests : IDisposable
    {
        private readonly IEngine _previousEngine;
        private readonly string _dir;

        public ImageCatalogTests()
        {
            _previousEngine = EngineHelper.DaemonEngine;
            EngineHelper.DaemonEngine = new InMemoryEngine();
            _dir = Path.Combine(Path.GetTempPath(), "ImageCatalogTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            EngineHelper.DaemonEngine = _previousEngine;
            Directory.Delete(_dir, true);
        }

        private string NewFile(string name, int size = 10)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        private static StringCollection Files(params string[] paths)
        {
            var files = new StringCollection();
            files.AddRange(paths);
            return files;
        }

        private static ITreeItems EngineRoot()
        {
            ITreeItems items;
            EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out items);
            return items;
        }

        // Add images: each file goes to the engine's catalog once, under its file name made unique;
        // a file the catalog already holds, in any folder, is not added again.
        [Fact]
        public void AddImages_AddsEachNewFileOnceUnderAUniqueName()
        {
            string iso = NewFile("game.iso", 2048);
            string mds = NewFile("game.mds");
            ITreeItem folder;
            EngineRoot().AddFolder("Folder", out folder);
            var root = ICItem.CreateRoot();
            var sub = (ICItem)root.Children.Single();

            sub.AddImages(Files(iso), false);
            root.AddImages(Files(iso, mds, mds), false);

            Assert.Equal(new[] { "Folder", "game" }, root.ListChildren.Select(i => i.Name));
            Assert.Equal(mds, root.ListChildren[1].ImagePath);
            var inFolder = (ICItem)sub.ListChildren.Single();
            Assert.Equal("game", inFolder.Name);
            Assert.Equal(2048, inFolder.nSize);
            Assert.Equal(2, EngineRoot().Count);
        }

        // Remove orphaned images takes out the entries whose files are gone, in the folder and the
        // folders below it; Remove takes one entry out; renaming keeps names unique in a folder.
        [Fact]
        public void RemoveOrphanedRemoveAndRename_ChangeTheEngineCatalog()
        {
            string kept = NewFile("kept.iso");
            string gone = NewFile("gone.iso");
            string goneBelow = NewFile("below.iso");
            ITreeItem folder;
            EngineRoot().AddFolder("Folder", out folder);
            var root = ICItem.CreateRoot();
            ((ICItem)root.Children.Single()).AddImages(Files(goneBelow), false);
            root.AddImages(Files(kept, gone), false);
            File.Delete(gone);
            File.Delete(goneBelow);

            root.Refresh();
            Assert.True(((ICItem)root.ListChildren.Single(i => i.Name == "gone")).IsOrphaned);
            root.RemoveOrphaned();

            Assert.Equal(new[] { "Folder", "kept" }, root.ListChildren.Select(i => i.Name));
            Assert.Empty(root.Children.Single().ListChildren);

            root.AddImages(Files(NewFile("other.iso")), false);
            root.ListChildren.Single(i => i.Name == "other").Name = "KEPT";
            Assert.Equal("KEPT (2)", EngineRoot().GetItem(2).Name);

            root.Children.Single().Remove();
            Assert.Equal(new[] { "kept", "KEPT (2)" }, root.ListChildren.Select(i => i.Name));
            Assert.Equal(2, EngineRoot().Count);
        }

        // A mount or unmount by the engine shows on the image it names, in whatever folder, when the
        // client passes the path on lowercased.
        [Fact]
        public void ChangeImageMountState_ShowsTheEngineStateOnTheImage()
        {
            string path = NewFile("Disc.ISO");
            ITreeItem folder;
            EngineRoot().AddFolder("Folder", out folder);
            var root = ICItem.CreateRoot();
            var sub = (ICItem)root.Children.Single();
            sub.AddImages(Files(path), false);
            var image = (ICItem)sub.ListChildren.Single();

            EngineHelper.DaemonEngine.MountImage(path);
            root.ChangeImageMountState(path.ToLower());
            Assert.True(image.IsMounted);

            EngineHelper.DaemonEngine.UnmountImage(path);
            root.ChangeImageMountState(path.ToLower());
            Assert.False(image.IsMounted);
        }

        // iSCSI servers: an added server is kept in the registry and read back; the same server is
        // not listed twice, a removed one is gone, and an entry without a port is skipped.
        [Fact]
        public void ISCSIServers_AreKeptInTheRegistry()
        {
            RegistryHelper.SetString(ISCSIItem.REG_NAMESPACE, ISCSIItem.REG_SERVERS, "broken;127.0.0.1:bad");
            try
            {
                var root = ISCSIItem.CreateRoot();
                Assert.Empty(root.Children);
                root.AddServer("127.0.0.1", 3260, true);
                root.AddServer(" 127.0.0.1 ", 3260, true);
                root.AddServer("localhost", 3261, true);

                var read = ISCSIItem.CreateRoot();
                Assert.Equal(new[] { "127.0.0.1:3260", "localhost:3261" }, read.ListChildren.Select(s => s.Header));

                read.Children.First().Remove();
                Assert.Equal(new[] { "localhost:3261" }, ISCSIItem.CreateRoot().Children.Select(s => s.Header));
            }
            finally
            {
                RegistryHelper.SetString(ISCSIItem.REG_NAMESPACE, ISCSIItem.REG_SERVERS, "");
            }
        }

        // The schedule text of a backup task row: an interval wins over days and a daily time,
        // minutes under an hour stay minutes, and whole days drop their leftover minutes.
        [Theory]
        [InlineData(0, -1, 1800000UL, "every 30 min")]
        [InlineData(0, -1, 5400000UL, "every 1 h 30 min")]
        [InlineData(0, -1, 91800000UL, "every 1 d 1 h")]
        [InlineData(0x15, 10, 0UL, "Mo We Fr at 10:00")]
        [InlineData(0, 10, 0UL, "Every day at 10:00")]
        [InlineData(0x15, 10, 7200000UL, "every 2 h")]
        public void BackupRow_ScheduleText(int days, int localHour, ulong every, string expected)
        {
            // dailyAt is UTC: the hour wanted on this machine's clock, less its offset from UTC.
            int offset = (int)DateTime.Now.Subtract(DateTime.UtcNow).TotalMilliseconds;
            int dailyAt = localHour < 0 ? 0 : localHour * 3600000 - offset;

            var row = new NetworkBackupItem(new TBackupTaskInfo { days = days, dailyAt = dailyAt, every = every });

            Assert.Equal(expected, row.DisplayFrequency);
        }

        // A backup task row read from the service's record: names, paths, the row's id and the
        // error of the last run.
        [Fact]
        public void BackupRow_ReadsTheTaskRecord()
        {
            var task = new TBackupTaskInfo
            {
                baseInfo = new TBackupTaskBaseInfo { bsId = "42", bsDestDevId = "dev7", bsSourceDevId = "pc" },
                bsName = "Photos",
                bsConnDeviceInfo = "{\"name\":\"Phone\"}",
                bsSource = "{\"count\":\"2\",\"0\":{\"name\":\"Camera\",\"path\":\"/dcim\"},\"1\":{\"name\":\"Screens\",\"path\":\"/shots\"}}",
                bsDestination = "{\"path\":\"D:\\\\Backup\"}",
                isStartAfterSave = 1,
                lastStatusErr = (int)FileTransfer.DTError.ConnectionFailed
            };

            var row = new NetworkBackupItem(task);

            Assert.Equal("dev7_42", row.GUID);
            Assert.Equal("Photos on Phone", row.Header);
            Assert.Equal("Camera; Screens", row.SourceName);
            Assert.Equal(new[] { "/dcim", "/shots" }, row.SourceList);
            Assert.Equal(@"D:\Backup", row.DestinationPath);
            Assert.Equal("After saving", row.DisplayStartDateTime);
            Assert.Equal("The backup failed: cannot connect to Phone.", row.LastStatusText);
        }
    }
}
