using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DotNetCommon.ViewModel.Wizards.Base;
using EngineLib;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// The client's access to the engine and the small rules built on it.
    /// </summary>
    public static class EngineHelper
    {
        // Wizard tile strings: the small name of a ProjectType is string id 30000 + its value,
        // its description 31000 + its value.
        private const int WizardSmallNameStringBase = 30000;
        private const int WizardDescriptionStringBase = 31000;

        private static readonly string[] HddExtensions = { ".vhd", ".vhdx", ".vmdk", ".vdi", ".tc", ".hc" };
        private static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB" };

        private static IEngine _daemonEngine;

        /// <summary>
        /// The engine; the stand-in InMemoryEngine is created in place of the COM object on first use.
        /// </summary>
        public static IEngine DaemonEngine
        {
            get { return _daemonEngine ?? (_daemonEngine = new InMemoryEngine()); }
            set { _daemonEngine = value; }
        }

        /// <summary>
        /// The file dialog filter for images the engine reads: every supported extension, then
        /// all files.
        /// </summary>
        public static string GetReadImageMask()
        {
            var manager = DaemonEngine.GetFileAssociationManager();
            var masks = new List<string>();
            foreach (SupportedFileType type in Enum.GetValues(typeof(SupportedFileType)))
            {
                string ext;
                manager.FileAssociationToString(type, out ext);
                if (!string.IsNullOrEmpty(ext))
                    masks.Add("*." + ext);
            }
            string all = string.Join(";", masks.Distinct());
            return "Image files (" + all + ")|" + all + "|All files (*.*)|*.*";
        }

        /// <summary>Bytes in the largest unit that keeps the number at 1 or more, e.g. "1.5 GB".</summary>
        public static string GetFileSizeString(long size)
        {
            double value = size;
            int unit = 0;
            while (value >= 1024 && unit < SizeUnits.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            return value.ToString(unit == 0 ? "0" : "0.##", CultureInfo.CurrentCulture) + " " + SizeUnits[unit];
        }

        /// <summary>True for virtual hard disk images (VHD, VMDK, VDI, TrueCrypt containers).</summary>
        public static bool IsHDD(string imagePath)
        {
            string ext = Path.GetExtension(imagePath ?? "");
            return HddExtensions.Any(e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase));
        }

        public static int GetWizardPageSmallNameStrigConstByWizardType(ProjectType projectType)
        {
            return WizardSmallNameStringBase + (int)projectType;
        }

        public static int GetWizardPageDescriptionStrigConstByWizardType(ProjectType projectType)
        {
            return WizardDescriptionStringBase + (int)projectType;
        }
    }
}
