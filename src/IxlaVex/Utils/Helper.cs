using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils;

namespace IxlaVex.Utils
{
    /// <summary>
    /// Setup helpers; where DSUtils already holds one, this hands on to it.
    /// </summary>
    internal static class Helper
    {
        public const string ProductFolderName = DTEngine.DTVersion.PRODUCT_NAME;
        private const string GuiProcessName = "DTLite";

        public static void GoUrl(string url)
        {
            DSUtils.GoUrl(url);
        }

        public static string CreateFileWithUniqueName(string folder, string fileName)
        {
            return DSUtils.CreateFileWithUniqueName(folder, fileName);
        }

        /// <summary>
        /// Creates "name", or "name (1)", "name (2)"... when taken, under parent; returns its path.
        /// </summary>
        public static string CreateDirectoryWithUniqueName(string parent, string name)
        {
            for (int i = 0; i < 9999; i++)
            {
                string path = Path.Combine(parent, i == 0 ? name : string.Format("{0} ({1})", name, i));
                if (Directory.Exists(path) || File.Exists(path)) continue;
                Directory.CreateDirectory(path);
                return path;
            }

            throw new IOException("Could not create unique directory name");
        }

        /// <summary>
        /// True when the installer had to leave files to be replaced at the next start.
        /// </summary>
        public static bool IsRebootRequired()
        {
            return Installer.Instance.RebootRequired;
        }

        public static void Reboot()
        {
            Process.Start(new ProcessStartInfo("shutdown.exe", "/r /t 0") { CreateNoWindow = true, UseShellExecute = false });
        }

        /// <summary>
        /// Asks the running program's windows to close and waits up to ten seconds; false when it
        /// is still running.
        /// </summary>
        public static bool TryCloseGUI()
        {
            foreach (Process process in Process.GetProcessesByName(GuiProcessName))
            {
                try
                {
                    process.CloseMainWindow();
                    if (!process.WaitForExit(10000)) return false;
                }
                catch (InvalidOperationException)
                {
                    // Exited meanwhile.
                }
            }

            return true;
        }

        /// <summary>
        /// "update" over an earlier install (its "Path" value is set), otherwise "install".
        /// </summary>
        public static string GetAnalyticsInstallCategory()
        {
            return string.IsNullOrEmpty(RegistryHelper.GetString("", "Path", "", true))
                ? AnalyticsStrings.ANALYTICS_CATEGORY_INSTALL
                : AnalyticsStrings.ANALYTICS_CATEGORY_UPDATE;
        }

        /// <summary>
        /// The earlier install's folder, else the product folder under Program Files.
        /// </summary>
        public static string GetInstallFolder()
        {
            string path = RegistryHelper.GetString("", "Path", "", true);
            if (!string.IsNullOrEmpty(path)) return path;

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), ProductFolderName);
        }

        /// <summary>
        /// A full local path ("C:\...") without characters a path may not hold.
        /// </summary>
        public static bool IsValidPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.Length < 3) return false;
            if (!char.IsLetter(path[0]) || path[1] != ':' || path[2] != '\\') return false;
            if (path.Substring(2).IndexOfAny(Path.GetInvalidPathChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|' }).ToArray()) >= 0) return false;

            try
            {
                return Path.GetFullPath(path) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// "By installing you accept the License Agreement", the agreement being a link that runs
        /// the given command.
        /// </summary>
        public static void FillLicenseTextAndLinks(TextBlock textBlock, ICommand licensePageCommand)
        {
            textBlock.Inlines.Clear();
            textBlock.Inlines.Add(new Run("By installing you accept the "));
            textBlock.Inlines.Add(new Hyperlink(new Run("License Agreement")) { Command = licensePageCommand });
            textBlock.Inlines.Add(new Run("."));
        }
    }
}
