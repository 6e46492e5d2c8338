using System;
using System.Collections.Generic;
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

        // Read once: a scan asks IsSystem of every folder it enters.
        private static readonly string[] SystemFolders =
            new[] { Environment.SpecialFolder.Windows, Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 }
                .Select(f => Normalize(Environment.GetFolderPath(f)))
                .Where(system => system.Length > 0)
                .ToArray();

        /// <summary>True for the Windows or Program Files folders and the folders inside them.</summary>
        public bool IsSystem
        {
            get
            {
                string path = Normalize(Path);
                return SystemFolders.Any(system => string.Equals(path, system, StringComparison.OrdinalIgnoreCase)
                    || path.StartsWith(system + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase));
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

        /// <summary>
        /// The files in scanFolders (the list's folders as Scan this PC starts) whose names end in
        /// one of extensions (given without the dot, any case), each once. Subfolders are searched
        /// when includeSubFolders is set, system folders only when includeSystemFolders is; folders
        /// that cannot be read are skipped.
        /// </summary>
        public static List<string> FindImages(IEnumerable<ScanFolder> scanFolders, ICollection<string> extensions, bool includeSubFolders, bool includeSystemFolders)
        {
            var found = new List<string>();
            var visited = new HashSet<ScanFolder>();
            var folders = new Stack<ScanFolder>(scanFolders);
            while (folders.Count > 0)
            {
                ScanFolder folder = folders.Pop();
                if (!visited.Add(folder) || (!includeSystemFolders && folder.IsSystem))
                    continue;
                try
                {
                    found.AddRange(Directory.EnumerateFiles(folder.Path)
                        .Where(file => extensions.Any(ext => file.EndsWith("." + ext, StringComparison.OrdinalIgnoreCase))));
                    if (!includeSubFolders)
                        continue;
                    // Links are not followed, so a link back to a parent cannot loop.
                    foreach (var subFolder in new DirectoryInfo(folder.Path).EnumerateDirectories())
                    {
                        if ((subFolder.Attributes & FileAttributes.ReparsePoint) == 0)
                            folders.Push(new ScanFolder(subFolder.FullName, false));
                    }
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (IOException)
                {
                }
            }
            return found.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
    }
}
