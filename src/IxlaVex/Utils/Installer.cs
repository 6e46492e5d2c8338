using System;
using System.IO;
using JalraLia.NET.Common.Utils;

namespace IxlaVex.Utils
{
    /// <summary>
    /// Puts the program's files into the chosen folder: removes an earlier install kept in another
    /// folder, copies the files from SourceFolder, records the folder as "Path" and hands the
    /// associations ("ext:flag,...") to the setup helper. Progress goes out in percent.
    /// </summary>
    internal class Installer
    {
        private static Installer _instance;

        public static Installer Instance => _instance ?? (_instance = new Installer());

        public delegate void ProgressChanged(int progress);

        public event ProgressChanged OnProgressChanged;
        public event Action OnStartInstall;
        public event Action OnStartUninstall;

        /// <summary>
        /// Install folder given on the command line; it wins over the default folder.
        /// </summary>
        public string PresetInstallPath { get; set; }

        /// <summary>
        /// The files to install: the "Program" folder beside setup.
        /// </summary>
        public string SourceFolder { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Program");

        /// <summary>
        /// Set when a file in use is left to be replaced at the next start.
        /// </summary>
        public bool RebootRequired { get; private set; }

        public bool Install(string associations, string folder)
        {
            try
            {
                string previousFolder = RegistryHelper.GetString("", "Path", "", true);
                if (!string.IsNullOrEmpty(previousFolder) && Directory.Exists(previousFolder) &&
                    !string.Equals(Path.GetFullPath(previousFolder).TrimEnd('\\', '/'), Path.GetFullPath(folder).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                {
                    OnStartUninstall?.Invoke();
                    Uninstall(previousFolder);
                }

                OnStartInstall?.Invoke();
                ReportProgress(0);

                string[] files = Directory.GetFiles(SourceFolder, "*", SearchOption.AllDirectories);
                string source = Path.GetFullPath(SourceFolder).TrimEnd('\\', '/');
                for (int i = 0; i < files.Length; i++)
                {
                    string target = Path.Combine(folder, files[i].Substring(source.Length + 1));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    CopyFile(files[i], target);
                    ReportProgress((i + 1) * 95 / files.Length);
                }

                RegistryHelper.SetString("", "Path", folder, true);

                if (SetupHlpLib.setupHlpLib != IntPtr.Zero)
                {
                    SetupHlpLib.SetVar(11, associations);
                    SetupHlpLib.InitFileAssociations(IntPtr.Zero, 0);
                }

                ReportProgress(100);
                return true;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "Install");
                return false;
            }
        }

        private void ReportProgress(int progress)
        {
            RegistryHelper.SetValue("Config", "InstallProgress", progress);
            OnProgressChanged?.Invoke(progress);
        }

        /// <summary>
        /// A file in use is copied beside its target and swapped in at the next start.
        /// </summary>
        private void CopyFile(string source, string target)
        {
            try
            {
                File.Copy(source, target, true);
            }
            catch (IOException)
            {
                string pending = target + ".new";
                File.Copy(source, pending, true);
                if (!UnsafeNativeMethods.MoveFileEx(pending, target, UnsafeNativeMethods.MoveFileFlags.ReplaceExisting | UnsafeNativeMethods.MoveFileFlags.DelayUntilReboot))
                    throw;
                RebootRequired = true;
            }
        }

        /// <summary>
        /// Files that cannot be deleted now go at the next start.
        /// </summary>
        private void Uninstall(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                    if (UnsafeNativeMethods.MoveFileEx(file, null, UnsafeNativeMethods.MoveFileFlags.DelayUntilReboot))
                        RebootRequired = true;
                }
            }

            try
            {
                Directory.Delete(folder, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
