using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static System.Environment;

namespace JalraLia.NET.Common.Utils.UserSecurity
{
    /// <summary>
    /// Lists the paths of the user's standard system folders plus the system drive root, skipping
    /// any folder that can't be resolved.
    /// </summary>
    public static class KnownFolders
    {
        /// The known folder GUIDs that are used by people
        public static SpecialFolder[] _knownFolderGuids = {
            SpecialFolder.Desktop,             // {B4BFCC3A-DB2C-424C-B029-7FE99A87C641}
            SpecialFolder.Personal,            // {FDD39AD0-238F-46AF-ADB4-6C85480369C7}
            SpecialFolder.UserProfile,         // {5E6C858F-0E22-4760-9AFE-EA3317B67173} no registry key?     
            SpecialFolder.Favorites,           // {1777F761-68AD-4D8A-87BD-30B759FA33DD} registry key is called Favorites in the registry here https://msdn.microsoft.com/en-us/library/windows/desktop/dd378457.aspx
            SpecialFolder.MyMusic,             // {4BD8D571-6D19-48D3-BE97-422220080E43} 
            SpecialFolder.MyPictures,          // {33E28130-4E1E-4676-835A-98395C3BC3BB} 
            SpecialFolder.MyVideos,            // {18989B1D-99B5-455B-841C-AB7C74E4DDFC} no registry key?    
            SpecialFolder.ProgramFiles,        // {905e63b6-c1bf-494e-b29c-65b732d3d21a} no registry key?    
            SpecialFolder.ProgramFilesX86,     // {7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E} no registry key?    
    };

        /// <summary>
        /// Gets the path to known folders based on SpecialFolder id.
        /// </summary>
        public static string GetPath(SpecialFolder folder)
        {
            // All specialFolders that map to empty strings are known not to be applicable
            return GetFolderPath(folder);
        }

        /// <summary>
        /// Gets a list of all known system paths
        /// </summary>
        /// <returns>A string list where each item contains the path of a known folder, followed by the system drive root</returns>
        public static List<string> GetAllKnownPaths()
        {
            List<string> files = new List<string>();
            try
            {
                // Walks every SpecialFolder value rather than _knownFolderGuids. Enum names that
                // share a value, and folders that resolve to the same directory, can make the same
                // path appear more than once.
                foreach (SpecialFolder sf in Enum.GetValues(typeof(SpecialFolder)))
                {
                    try
                    {
                        string path = GetPath(sf);
                        // Folders not applicable on this machine resolve to an empty string and
                        // are skipped. Any failure for a single folder only drops that folder.
                        if (System.Linq.Enumerable.Any(path))
                        {
                            files.Add(path);
                        }
                    }
                    catch (Exception)
                    {
                        // Do nothing
                    }
                }
                
                // Appended last. A %systemroot% of "C:\Windows" adds "C:\".
                files.Add(Path.GetPathRoot(System.Environment.ExpandEnvironmentVariables("%systemroot%")));
            }
            // Ignore failing variables that are not defined
            catch (ArgumentException)
            {
                // Do nothing
            }
            // After an ArgumentException this list holds the folders gathered so far, without the
            // drive root.
            return files;
        }
    }
}
