/*
 * Performs install and uninstall chores: it adds and removes firewall rules through netsh, reads
 * and writes shell file associations, grants folder and file access, starts a program on a
 * lowered-integrity token, and reads a machine ID from wmic. The association methods share one
 * text format, comma-separated "ext:flag" items. GetFileAssociations produces that text and
 * InitFileAssociations consumes it through GetNextAssoc and GetAssoc. The two firewall methods
 * build netsh command lines that ExecuteNetsh runs. Each rule change counts as a success only when
 * netsh exits with code zero.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using FileAssociation;
using JalraLia.NET.Base.Utils;

namespace IxlaVex.Utils
{
    /// <summary>
    /// Owns a native token handle. Zero and -1 count as invalid, and the handle is released through
    /// CloseHandle when it is closed or finalized.
    /// </summary>
    class SafeTokenHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Interop marshalling needs a parameterless constructor so it can create the handle when a
        /// native call hands one back as an out parameter.
        /// </summary>
        private SafeTokenHandle() : base(true) { }
        internal SafeTokenHandle(IntPtr handle) : base(true)
        {
            SetHandle(handle);
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethod.CloseHandle(handle);
        }
    }

    internal static class SetupHlpLib
    {
        /// <summary>
        /// Install and removal share these rule names, so the delete commands match the rules that
        /// were added.
        /// </summary>
        private static string _inboundName = "DAEMON Tools Lite Service (In)";
        private static string _outboundName = "DAEMON Tools Lite Service (Out)";
        private static string _exeName = "JalraLiaBusServiceLite.exe";

        private static string _driverBusName = "dtlitescsibus";

        /// <summary>
        /// Upper bound of the loops over file types, which run from sftMDS up to and including this
        /// value. Enum members declared after it are never visited.
        /// </summary>
        private const SupportedFileType LastSupportedFileType = SupportedFileType.sftUIF;

        public static void SetFolderFullAccess(string path)
        {
            DSUtils.GrantAccessFolder(path);
        }

        /// <summary>
        /// Opens the current process token and duplicates it as a primary token. It then sets that
        /// token's integrity label and launches commandLine on it with CreateProcessWithTokenW. If
        /// any step fails, the method returns without reporting anything, and the result of the
        /// launch call is ignored. The finally block releases every handle and buffer on each exit
        /// path.
        /// </summary>
        public static void ExecLowerIntegrity(string commandLine)
        {
            SafeTokenHandle shellProcessHandle = null;
            SafeTokenHandle shellProcessToken = null;
            IntPtr pIntegritySid = IntPtr.Zero;
            IntPtr tokenInformation = IntPtr.Zero;

            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();

            try
            {
                if (!NativeMethod.OpenProcessToken(Process.GetCurrentProcess().Handle,
                    ((uint)NativeMethod.TokenAccessLevels.TOKEN_DUPLICATE | (uint)NativeMethod.TokenAccessLevels.TOKEN_ASSIGN_PRIMARY | (uint)NativeMethod.TokenAccessLevels.TOKEN_QUERY),
                    out shellProcessHandle))
                {
                    return;
                }
                if (!NativeMethod.DuplicateTokenEx(shellProcessHandle,
                    ((uint)NativeMethod.TokenAccessLevels.MaximumAllowed),
                    IntPtr.Zero,
                    SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation,
                    TOKEN_TYPE.TokenPrimary, out shellProcessToken))
                {
                    return;
                }
                // The duplicate is lowered to medium integrity before the process starts on it.
                if (!NativeMethod.ConvertStringSidToSid("S-1-16-8192", out pIntegritySid))
                {
                    return;
                }
                TOKEN_MANDATORY_LABEL tml = new TOKEN_MANDATORY_LABEL();
                tml.Label.Attributes = NativeMethod.SE_GROUP_INTEGRITY;
                tml.Label.Sid = pIntegritySid;
                // The length passed to SetTokenInformation covers the label structure plus the SID
                // it points to.
                int tmlSize = Marshal.SizeOf(tml) + NativeMethod.GetLengthSid(pIntegritySid);
                tokenInformation = Marshal.AllocHGlobal(tmlSize);
                // The buffer was just allocated and holds no old structure, so nothing needs to be
                // freed before it is written.
                Marshal.StructureToPtr(tml, tokenInformation, false);
                if (!NativeMethod.SetTokenInformation(shellProcessToken, NativeMethod.TOKEN_INFORMATION_CLASS.TokenIntegrityLevel, tokenInformation, tmlSize))
                {
                    return;
                }

                // cb is taken from si because the call expects the size of STARTUPINFO, and si has
                // that type.
                STARTUPINFO Startup = new STARTUPINFO
                {
                    cb = Marshal.SizeOf(si)
                };

                NativeMethod.CreateProcessWithTokenW(shellProcessToken,
                         LogonFlags.WithProfile,
                         null,
                         commandLine,
                         CreationFlags.Default,
                         IntPtr.Zero,
                         null,
                         ref Startup,
                         out pi);
            }
            finally
            {
                if (shellProcessHandle != null)
                {
                    shellProcessHandle.Close();
                    shellProcessHandle = null;
                }
                if (shellProcessToken != null)
                {
                    shellProcessToken.Close();
                    shellProcessToken = null;
                }
                if (pIntegritySid != IntPtr.Zero)
                {
                    NativeMethod.FreeSid(pIntegritySid);
                    pIntegritySid = IntPtr.Zero;
                }
                if (tokenInformation != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(tokenInformation);
                    tokenInformation = IntPtr.Zero;
                }
                // The child process and thread handles are closed right away, because nothing here
                // waits on the started process.
                if (pi.hProcess != IntPtr.Zero)
                {
                    NativeMethod.CloseHandle(pi.hProcess);
                    pi.hProcess = IntPtr.Zero;
                }
                if (pi.hThread != IntPtr.Zero)
                {
                    NativeMethod.CloseHandle(pi.hThread);
                    pi.hThread = IntPtr.Zero;
                }
            }
        }

        public static void RemovePhantomDevices()
        {
        }

        public static void InstallCommonComp(string InstDir)
        {
            // Both rules, inbound and outbound, point at the same service executable under the
            // install directory.
            string exePath = Path.Combine(InstDir, _exeName);
            AddFirewallRule(exePath, _inboundName, "in");
            AddFirewallRule(exePath, _outboundName, "out");
        }

        public static void RemoveFWRule()
        {
            RemoveFirewallRule(_inboundName);
            RemoveFirewallRule(_outboundName);
        }

        /// <summary>
        /// A quote inside a value would end the quoted netsh argument early, so callers refuse such
        /// values.
        /// </summary>
        private static bool HasQuote(string value)
        {
            return value != null && value.IndexOf('"') >= 0;
        }

        public static bool RemoveFirewallRule(string ruleName)
        {
            try
            {
                if (HasQuote(ruleName))
                {
                    return false;
                }

                // For example, ruleName "R" gives: advfirewall firewall delete rule name="R".
                string command = $"advfirewall firewall delete rule name=\"{ruleName}\"";

                return ExecuteNetsh(command);
            }
            catch (Exception ex)
            {
                Tracer.TraceWrite("Add firewall rule failed", false);
                Tracer.TraceException(ex, "RemoveFirewallRule");
            }

            return false;
        }

        public static bool AddFirewallRule(string appPath, string ruleName, string direction)
        {
            try
            {
                // Direction must be exactly "in" or "out", which netsh takes unquoted as dir=in or
                // dir=out.
                if (HasQuote(ruleName) || HasQuote(appPath) || (direction != "in" && direction != "out"))
                {
                    return false;
                }

                // For example, ("C:\A\s.exe", "R", "in") gives: advfirewall firewall add rule
                // name="R" dir=in program="C:\A\s.exe" action=allow protocol=any.
                string command = $"advfirewall firewall add rule name=\"{ruleName}\" dir={direction} program=\"{appPath}\" action=allow protocol=any";

                return ExecuteNetsh(command);
            }
            catch (Exception ex)
            {
                Tracer.TraceWrite("Add firewall rule failed", false);
                Tracer.TraceException(ex, "AddFirewallRule");
            }
            return false;
        }

        /// <summary>
        /// Runs netsh with the given arguments and no window, then blocks until it exits. It
        /// returns true only for exit code 0. A failure to start is logged and reported as false.
        /// </summary>
        static private bool ExecuteNetsh(string args)
        {
            try
            {
                using var process = new System.Diagnostics.Process()
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = "netsh.exe",
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                        Arguments = args
                    }
                };

                process.Start();
                process.WaitForExit();

                return process.ExitCode == 0;
            }
            catch (Exception ex)
            {
                Tracer.TraceWrite("ExecuteNetsh failed", false);
                Tracer.TraceException(ex, "ExecuteNetsh");
            }
            return false;
        }

        public static void CheckBackupTaskLogAccess()
        {
            // The log sits under the roaming application data folder. The path is built by string
            // concatenation.
            DSUtils.GrantAccess(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                "\\JalraLia\\DAEMON Tools Lite\\BackupTasks.log");
        }

        /// <summary>
        /// Splits one item at its first colon. For example, "iso:1" gives ext "iso" and isChecked
        /// true, and "iso:0" or "iso:x" gives false. "iso" with no colon returns false with ext
        /// empty.
        /// </summary>
        public static bool GetAssoc(string assoc, out string ext, out bool isChecked)
        {
            ext = string.Empty;
            isChecked = false;
            if (string.IsNullOrEmpty(assoc))
            {
                return false;
            }
            var pos = assoc.IndexOf(':');
            if (pos == -1)
            {
                return false;
            }
            ext = assoc.Substring(0, pos);
            isChecked = assoc.Substring(pos + 1) == "1";
            return true;
        }

        /// <summary>
        /// Removes the first comma-separated item from assocStr and parses it. For example,
        /// "mds:1,iso:0" yields mds and true and leaves "iso:0". The next call yields iso and false
        /// and leaves "". An item that fails to parse, such as an empty one in "a:1,,b:1", also
        /// returns false.
        /// </summary>
        public static bool GetNextAssoc(ref string assocStr, out string ext, out bool isChecked)
        {
            ext = string.Empty;
            isChecked = false;
            if (string.IsNullOrEmpty(assocStr))
            {
                return false;
            }
            var pos = assocStr.IndexOf(',');
            if (pos == -1)
            {
                var tmp = assocStr;
                assocStr = string.Empty;
                return GetAssoc(tmp, out ext, out isChecked);
            }
            var assoc = assocStr.Substring(0, pos);
            assocStr = assocStr.Substring(pos + 1);
            return GetAssoc(assoc, out ext, out isChecked);
        }

        /// <summary>
        /// Applies each "ext:flag" item. Flag 1 sets the new association and anything else restores
        /// the old one. The loop stops at the first item that fails to parse, so any later items
        /// are not applied.
        /// </summary>
        public static void InitFileAssociations(string folder, string associations)
        {
            if (string.IsNullOrEmpty(associations))
            {
                return;
            }

            FileAssociationManager.SetInstallPath(folder);
            var remaining = associations;
            var ext = "";
            bool isChecked;
            SupportedFileType fileType;
            while (GetNextAssoc(ref remaining, out ext, out isChecked))
            {
                if (!FileAssociationManager.ToFileType(ext, out fileType))
                {
                    // Extensions the manager does not recognise are skipped rather than ending the
                    // loop.
                    continue;
                }
                if (isChecked)
                {
                    FileAssociationManager.SetNewFileAssociation(fileType);
                }
                else
                {
                    FileAssociationManager.SetOldFileAssociation(fileType);
                }
            }

            // The shell is notified once, after all changes, so it reloads associations.
            UnsafeNativeMethods.SHChangeNotify(UnsafeNativeMethods.HChangeNotifyEventID.SHCNE_ASSOCCHANGED,
                                               UnsafeNativeMethods.HChangeNotifyFlags.SHCNF_FLUSH, IntPtr.Zero,
                                               IntPtr.Zero);
        }

        /// <summary>
        /// Builds the association list that InitFileAssociations accepts, for example
        /// "mds:1,iso:0". Each supported type contributes one item whose flag shows whether it is
        /// currently associated.
        /// </summary>
        public static string GetFileAssociations(string folder)
        {
            FileAssociationManager.SetInstallPath(folder);

            var assocStr = new StringBuilder();
            for (var fileType = SupportedFileType.sftMDS; fileType <= LastSupportedFileType; fileType++)
            {
                // APE and FLAC are left out here, in the fallback loop and in
                // RemoveFileAssociations.
                if (fileType == SupportedFileType.sftAPE || fileType == SupportedFileType.sftFLAC)
                {
                    continue;
                }
                string ext;
                if (FileAssociationManager.ToString(fileType, out ext))
                {
                    string assoc = FileAssociationManager.IsFileTypeAssociated(fileType) ? "1" : "0";
                    assocStr.AppendFormat("{0}:{1},", ext, assoc);
                }
            }
            
            // When no type is currently associated, the list is rebuilt from the saved state of
            // each extension, so the earlier choices still come back.
            if (assocStr.ToString().IndexOf(":1", StringComparison.Ordinal) == -1)
            {
                assocStr.Clear();
                for (var fileType = SupportedFileType.sftMDS; fileType <= LastSupportedFileType; fileType++)
                {
                    if (fileType == SupportedFileType.sftAPE || fileType == SupportedFileType.sftFLAC)
                    {
                        continue;
                    }
                    string ext;
                    if (FileAssociationManager.ToString(fileType, out ext))
                    {
                        string assoc = FileAssociationManager.IsSavedDTAssoc(ext) ? "1" : "0";
                        assocStr.AppendFormat("{0}:{1},", ext, assoc);
                    }
                }
            }

            string res = assocStr.ToString();
            if (!string.IsNullOrEmpty(res))
            {
                // Drops the trailing comma that each AppendFormat leaves. A list with no items
                // stays empty.
                res = res.TrimEnd(',');
            }
            return res;
        }

        public static void RemoveFileAssociations()
        {
            // Restores the old association for every supported type except APE and FLAC, then
            // notifies the shell once.
            for (var fileType = SupportedFileType.sftMDS; fileType <= LastSupportedFileType; fileType++)
            {
                if (fileType != SupportedFileType.sftAPE && fileType != SupportedFileType.sftFLAC)
                {
                    FileAssociationManager.SetOldFileAssociation(fileType);
                }
            }

            UnsafeNativeMethods.SHChangeNotify(UnsafeNativeMethods.HChangeNotifyEventID.SHCNE_ASSOCCHANGED,
                                               UnsafeNativeMethods.HChangeNotifyFlags.SHCNF_FLUSH, IntPtr.Zero,
                                               IntPtr.Zero);
        }

        public static void RestartManagerRemove()
        {
        }

        /// <summary>
        /// Reads the product UUID that wmic prints. The first uppercase UUID-shaped match has its
        /// dashes removed and is then doubled, so 32 hex digits become a 64-character string. No
        /// match, no process or any exception gives "noid".
        /// </summary>
        public static string GetSystemId()
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo
                {
                    FileName = "wmic.exe",
                    Arguments = "csproduct get uuid",
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                });
                if (process != null)
                {
                    // Output is read to the end before WaitForExit, so a full redirected pipe
                    // cannot block the child while this method waits for it.
                    var match = Regex.Match(process.StandardOutput.ReadToEnd(),
                        "[0-9A-F]{8}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{12}");
                    process.WaitForExit();
                    if (match.Success)
                    {
                        string id = match.Value.Replace("-", "");
                        return id + id;
                    }
                }
            }
            catch
            {
            }
            return "noid";
        }

        public static void RevokeLicense(string uiPath)
        {
            // Passes the switch to the program at uiPath through Helper.ExecWait.
            Helper.ExecWait(uiPath, "/RevokeLicense");
        }

        public static void CleanALLDTSettings(string uiPath)
        {
            Helper.ExecWait(uiPath, "/CleanAllSettings");
        }

        public static void UnpinProgram()
        {
        }
    }
}
