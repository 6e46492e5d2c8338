using System;
using System.Runtime.InteropServices;

namespace IxlaVex.Utils
{
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Unicode charset makes the W entry point be used, so paths outside the ANSI code page
        /// load correctly.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FreeLibrary(IntPtr hModule);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// This overload takes an ordinal instead of a name, so the int must fit in the low word as
        /// Win32 expects.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, int procName);

        /// <summary>
        /// Export names are ANSI in PE files, hence LPStr instead of the Unicode string marshaling.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)] string procName);

        /// <summary>
        /// With DelayUntilReboot, the move is only recorded and runs at the next boot, so the file
        /// stays in place until then.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern Boolean MoveFileEx(String lpExistingFileName, String lpNewFileName, MoveFileFlags dwFlags);

        /// <summary>
        /// Values match the Win32 MOVEFILE_* flags and can be OR-combined.
        /// </summary>
        [Flags]
        internal enum MoveFileFlags
        {
            None = 0,
            ReplaceExisting = 0x00000001,
            CopyAllowed = 0x00000002,
            DelayUntilReboot = 0x00000004,
            WriteThrough = 0x00000008,
            CreateHardlink = 0x00000010,
            FailIfNotTrackable = 0x00000020
        }
    }
}
