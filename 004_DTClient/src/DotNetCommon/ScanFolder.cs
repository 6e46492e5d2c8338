using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace DotNetCommon
{
    /// <summary>
    /// A folder that Scan this PC searches for images. Two folders are equal when their paths
    /// name the same folder (case and trailing separators ignored).
    /// </summary>
    public class ScanFolder
    {
        public ScanFolder(string path, bool isLogical)
        {
            Path = path;
            IsLogical = isLogical;
        }

        public string Path { get; }

        /// <summary>True for the root of a logical drive.</summary>
        public bool IsLogical { get; }

        /// <summary>True for the Windows or Program Files folders and the folders inside them.</summary>
        public bool IsSystem
        {
            get
            {
                string path = Normalize(Path);
                return new[] { Environment.SpecialFolder.Windows, Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                    .Select(f => Normalize(Environment.GetFolderPath(f)))
                    .Any(system => system.Length > 0 && (string.Equals(path, system, StringComparison.OrdinalIgnoreCase)
                        || path.StartsWith(system + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)));
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ScanFolder;
            return other != null && string.Equals(Normalize(Path), Normalize(other.Path), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Normalize(Path));
        }

        public override string ToString()
        {
            return Path;
        }

        // "C:\" and "C:" stay distinct from "C:\Games\", which becomes "C:\Games".
        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return "";
            string trimmed = path.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            return trimmed.Length == 0 || trimmed.EndsWith(":") ? path : trimmed;
        }
    }

    /// <summary>The folders Scan this PC searches.</summary>
    public class ScanFolderList : ObservableCollection<ScanFolder>
    {
        public ScanFolderList()
        {
            ResetToDefault();
        }

        /// <summary>Replaces the list with the root of every ready fixed drive.</summary>
        public void ResetToDefault()
        {
            Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                {
                    var folder = new ScanFolder(drive.RootDirectory.FullName, true);
                    if (!Contains(folder))
                        Add(folder);
                }
            }
        }
    }
}
