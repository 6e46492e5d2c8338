using System;
using System.IO;
using System.Linq;
using DotNetCommon;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    // The preference pages' view models (and BaseApp.settings, nested in a WPF Application) name
    // WPF types and do not load here: these tests run the rules the pages rest on, writing as each
    // page's Apply writes and reading back as its SetInitialValues reads.
    [Collection("Preferences")]
    public class PreferencesTests
    {
        private const string CustomFolders = "Config\\CustomFolders";

        // Custom folders: Apply writes the check and the four paths; the page reads them back through
        // Settings, and a folder never set is the folder of that name in the documents.
        [Fact]
        public void CustomFolders_AppliedValuesAreReadBackAndUnsetOnesDefault()
        {
            RegistryHelper.DeleteKey(CustomFolders);
            try
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                Assert.False(Settings.IsCustomFoldersChecked);
                Assert.Equal(Path.Combine(documents, "TrueCrypt"), Settings.TCCustomFolder);
                Assert.Equal(Path.Combine(documents, "Virtual Burner"), Settings.VirtualBurnerCustomFolder);

                RegistryHelper.SetValue(CustomFolders, "CustomFoldersEnabled", true);
                RegistryHelper.SetString(CustomFolders, "Images", "D:\\Images");
                RegistryHelper.SetString(CustomFolders, "VHD", "D:\\VHD");

                Assert.True(Settings.IsCustomFoldersChecked);
                Assert.Equal("D:\\Images", Settings.ImagesCustomFolder);
                Assert.Equal("D:\\VHD", Settings.VHDCustomFolder);
                Assert.Equal(Path.Combine(documents, "TrueCrypt"), Settings.TCCustomFolder);
            }
            finally
            {
                RegistryHelper.DeleteKey(CustomFolders);
            }
        }

        // Confirmations: the page lists every "do not remind" value stored under
        // Config\Confirmations and ConfirmExitTray before it is stored; ticking one again writes
        // what the message box reads to show it.
        [Fact]
        public void Confirmations_ListTheStoredBoxesAndShowThemAgain()
        {
            string path = RegistryHelper.CONFIRMATION_REG_PATH;
            RegistryHelper.DeleteKey(path);
            try
            {
                var preferences = new UserPreferences();
                Assert.Equal(new[] { "ConfirmExitTray" }, preferences.GetConfirmations().Keys);
                Assert.True(preferences.GetConfirmations()["ConfirmExitTray"]);

                // As MessageBoxWithDoNotShowLogic stores a ticked "do not remind".
                RegistryHelper.SetValue(path, "ConfirmUnmountAll", false);
                RegistryHelper.SetValue(path, "ConfirmRemoveImage", true);
                var confirmations = preferences.GetConfirmations();
                Assert.Equal(new[] { "ConfirmExitTray", "ConfirmRemoveImage", "ConfirmUnmountAll" }, confirmations.Keys);
                Assert.False(confirmations["ConfirmUnmountAll"]);
                Assert.True(confirmations["ConfirmRemoveImage"]);

                preferences.SetConfirmation("ConfirmUnmountAll", true);
                preferences.SetConfirmation("ConfirmExitTray", false);
                Assert.True(RegistryHelper.GetBool(path, "ConfirmUnmountAll", false));
                Assert.False(preferences.ConfirmExitTray);
            }
            finally
            {
                RegistryHelper.DeleteKey(path);
            }
        }

        // Scan this PC: the files of the checked types (any case) in the listed folders, each once
        // even when a folder and its subfolder are both listed; subfolders only when asked.
        [Theory]
        [InlineData(true, new[] { "a.iso", "B.MDF", "sub/c.iso" })]
        [InlineData(false, new[] { "a.iso", "B.MDF" })]
        public void ScanThisPC_FindsTheCheckedTypes(bool includeSubFolders, string[] expected)
        {
            string root = Path.Combine(Path.GetTempPath(), "ScanThisPC" + Guid.NewGuid().ToString("N"));
            string sub = Path.Combine(root, "sub");
            Directory.CreateDirectory(sub);
            try
            {
                foreach (string file in new[] { "a.iso", "B.MDF", "notes.txt", "archive.zip", "sub/c.iso" })
                    File.WriteAllText(Path.Combine(root, file), "");
                var folders = new[] { new ScanFolder(root, false), new ScanFolder(root + Path.DirectorySeparatorChar, false) };

                var found = ScanFolderList.FindImages(folders, new[] { "iso", "mdf" }, includeSubFolders, false);

                Assert.Equal(expected.Select(f => Path.Combine(root, f)).OrderBy(f => f), found.OrderBy(f => f));
                Assert.Empty(ScanFolderList.FindImages(new[] { new ScanFolder(Path.Combine(root, "missing"), false) },
                    new[] { "iso" }, includeSubFolders, false));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
