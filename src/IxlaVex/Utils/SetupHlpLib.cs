/*
 * Loads setuphlp.dll and sptdintf.dll from a given folder, binds setuphlp.dll's exports to static
 * delegates, and wraps a few of them in string-based helpers. The native side is driven through
 * numbered variable slots: a wrapper writes inputs with SetVar, calls an export that takes a
 * window handle and a size, then reads the outcome back with GetVar. Init must succeed before any
 * delegate or wrapper is used, and FreeLib unloads both libraries again. The activation, system
 * id, serial and string encryption helpers all follow this write, call, read pattern over the same
 * shared slots.
 */
using JalraLia.NET.Common;
using JalraLia.NET.Common.Localization;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace IxlaVex.Utils
{
    static class SetupHlpLib
    {
        /// <summary>
        /// Set only by Init, to the folder passed in, before either library is loaded, so it holds
        /// that folder even when the load then fails.
        /// </summary>
        public static string ResourceDirectory { get; set; }
        /// <summary>
        /// Module handle of setuphlp.dll. It is IntPtr.Zero before Init, after a failed Init and
        /// after FreeLib, which is what the guards in FreeLib, ActivateFree and GetSystemId test.
        /// </summary>
        public static IntPtr setupHlpLib;
        /// <summary>
        /// Module handle of sptdintf.dll. It is loaded and freed together with setuphlp.dll, and no
        /// export of it is bound here.
        /// </summary>
        public static IntPtr sptdlib;

        /// <summary>
        /// CharSet.Unicode makes the runtime pass value as a UTF-16 string, matching the
        /// PtrToStringUni read in GetVar.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate void HlpSetVar(int varNum, string value);

        /// <summary>
        /// Returns a pointer to native UTF-16 text. The pointer is never freed here; GetVar only
        /// copies the text into a managed string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr HlpGetVar(int varNum);

        /// <summary>
        /// Shape shared by most exports. Every call in this class passes IntPtr.Zero and 0, and
        /// results come back through GetVar rather than as a return value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void HlpFunc(IntPtr hWnd, int str_size);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void HlpFuncNoParams();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr HlpGetOfferHtml();

        /// <summary>
        /// Each delegate field is filled only by Init and stays null until then, so calling one
        /// before a successful Init throws NullReferenceException.
        /// </summary>
        public static HlpSetVar SetVar;
        public static HlpGetVar GetVarImp;
        public static HlpGetOfferHtml GetOfferHtmlImp;
        public static HlpGetOfferHtml GetOfferLinkImp;
        public static HlpGetOfferHtml GetOfferButtonTextImp;
        public static HlpGetOfferHtml GetAdditionalOfferTextImp;
        public static HlpGetOfferHtml GetAdditionalOfferUrlImp;

        public static HlpFunc CheckSerialNumber;
        public static HlpFunc ConnectionSettingsDialog;
        public static HlpFunc GetLicenseServerAddrAndPort;
        public static HlpFunc SelectServer;
        public static HlpFunc ActivateViaDTNet;
        public static HlpFunc IsFeatureActivated;

        /// <summary>
        /// Init binds this field to the export named Hlp3, not to an export named
        /// CheckInstalledVersions.
        /// </summary>
        public static HlpFunc CheckInstalledVersions;
        public static HlpFunc Activate;
        public static HlpFunc InstallCommonComp;
        public static HlpFunc CheckBackupTaskLogAccess;
        public static HlpFunc StartupInitialization;
        public static HlpFunc InitFileAssociations;
        public static HlpFunc GetFileAssociations;
		  public static HlpFunc IsNeedGadget;
		  public static HlpFunc ShellExecuteGadget;
        public static HlpFunc GetLicenseInfo;
        public static HlpFunc RevokeLicense;
        public static HlpFunc RemovePhantomDevices;
        public static HlpFunc CleanALLDTSettings;
        public static HlpFunc ExecLowerIntegrity;
        public static HlpFunc EncryptStringHlp;
        public static HlpFunc DecryptStringHlp;
        public static HlpFunc IsAdmin;

        /// <summary>
        /// Returns false only when setuphlp.dll cannot be loaded. On success every delegate field
        /// is bound, the language slots are written and InitLang has run.
        /// </summary>
        public static bool Init(string folder, string langfolder)
        {
            // The current directory is switched to folder for both LoadLibrary calls and restored
            // right after, so lookups relative to the current directory during loading resolve
            // inside folder.
            string prevFolder = System.IO.Directory.GetCurrentDirectory();
            ResourceDirectory = folder;
            System.IO.Directory.SetCurrentDirectory(folder);           
            // sptdintf.dll is loaded before setuphlp.dll, and both use folder joined with a
            // backslash, so folder should not end in one.
            sptdlib = UnsafeNativeMethods.LoadLibrary(folder + @"\sptdintf.dll");
            setupHlpLib = UnsafeNativeMethods.LoadLibrary(folder + @"\setuphlp.dll");
            System.IO.Directory.SetCurrentDirectory(prevFolder);
            // Only a failed setuphlp.dll load returns false. A failed sptdintf.dll load is not
            // checked here, and that library is freed again when setuphlp.dll did not load.
            if (setupHlpLib == IntPtr.Zero)
            {
                UnsafeNativeMethods.FreeLibrary(sptdlib);
                sptdlib = IntPtr.Zero;
                return false;
            }
            
            // GetDelegateForFunctionPointer throws on a zero pointer, so an export missing from
            // setuphlp.dll makes Init throw instead of returning false.
            SetVar                      = (HlpSetVar)      Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "SetVar"), typeof(HlpSetVar));
            GetVarImp                   = (HlpGetVar)      Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetVar"), typeof(HlpGetVar));
            GetOfferHtmlImp             = (HlpGetOfferHtml)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetOfferHtml"), typeof(HlpGetOfferHtml));
            GetOfferLinkImp             = (HlpGetOfferHtml)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetOfferLink"), typeof(HlpGetOfferHtml));
            GetOfferButtonTextImp       = (HlpGetOfferHtml)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetOfferButtonText"), typeof(HlpGetOfferHtml));
            GetAdditionalOfferTextImp   = (HlpGetOfferHtml)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetAdditionalOfferText"), typeof(HlpGetOfferHtml));
            GetAdditionalOfferUrlImp    = (HlpGetOfferHtml)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetAdditionalOfferUrl"), typeof(HlpGetOfferHtml));
            ExecLowerIntegrity          = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "ExecLowerIntegrity"), typeof(HlpFunc));
            IsAdmin                     = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "IsAdmin"), typeof(HlpFunc));

            // These two delegates are only kept as locals. SetupInitForNotNSIS runs once here,
            // after the first group of exports is bound and before the rest, and InitLang runs at
            // the end.
            HlpFuncNoParams SetupInitForNotNSIS = (HlpFuncNoParams)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "SetupInitForNotNSIS"), typeof(HlpFuncNoParams));
            HlpFunc InitLang = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "InitLang"), typeof(HlpFunc));
            SetupInitForNotNSIS();

            GetLicenseInfo              = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetLicenseInfo"), typeof(HlpFunc));
            RevokeLicense               = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "RevokeLicense"), typeof(HlpFunc));
            RemovePhantomDevices        = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "RemovePhantomDevices"),typeof(HlpFunc));
            CleanALLDTSettings          = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "CleanALLDTSettings"), typeof(HlpFunc));

            EncryptStringHlp            = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "EncryptString"), typeof(HlpFunc));
            DecryptStringHlp            = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "DecryptString"), typeof(HlpFunc));

            // The export looked up here is Hlp3; the field name does not match it.
            CheckInstalledVersions      = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "Hlp3"), typeof(HlpFunc));
            ShellExecuteGadget          = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "ShellExecuteGadget"), typeof(HlpFunc));
            IsNeedGadget                = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "IsNeedGadget"), typeof(HlpFunc));
            GetFileAssociations         = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetFileAssociations"), typeof(HlpFunc));
            InitFileAssociations        = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "InitFileAssociations"), typeof(HlpFunc));
            StartupInitialization       = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "StartupInitialization"), typeof(HlpFunc));
            InstallCommonComp           = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "InstallCommonComp"), typeof(HlpFunc));
            CheckBackupTaskLogAccess    = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "CheckBackupTaskLogAccess"), typeof(HlpFunc));
            Activate                    = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "Activate"), typeof(HlpFunc));
            IsFeatureActivated          = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "IsFeatureActivated"), typeof(HlpFunc));
            CheckSerialNumber           = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "CheckSerialNumber"), typeof(HlpFunc));
            
            ConnectionSettingsDialog    = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "OnConnectionSettings"), typeof(HlpFunc));
            GetLicenseServerAddrAndPort = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "GetLicenseServerAddrAndPort"), typeof(HlpFunc));
            SelectServer                = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "SelectServer"), typeof(HlpFunc));
            ActivateViaDTNet            = (HlpFunc)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "ActivateViaDTNet"), typeof(HlpFunc));

            // Slot 10 gets the language folder with a trailing backslash and slot 24 the active
            // language's LCID as a decimal string, for example 1033 becomes "1033". Both are
            // written before InitLang runs.
            SetVar(10,langfolder+@"\");
            SetVar(24, LocalizationManager.Instance.GetActiveLanguage().LCID.ToString());
            InitLang(IntPtr.Zero, 0);
            return true;
        }

        /// <summary>
        /// Does nothing when setuphlp.dll is not loaded, so it can be called after a failed Init or
        /// twice in a row.
        /// </summary>
        public static void FreeLib()
        {
            if (setupHlpLib == IntPtr.Zero)
                return;
            // UnloadLanguageLibrary is looked up and called while setuphlp.dll is still loaded,
            // because its address is only valid until FreeLibrary runs.
            HlpFuncNoParams UnloadLanguageLibrary = (HlpFuncNoParams)Marshal.GetDelegateForFunctionPointer(UnsafeNativeMethods.GetProcAddress(setupHlpLib, "UnloadLanguageLibrary"), typeof(HlpFuncNoParams));
            UnloadLanguageLibrary();
            UnsafeNativeMethods.FreeLibrary(setupHlpLib);
            // Zeroing the handles makes a later FreeLib return early. The delegate fields are not
            // cleared, so none of them may be called after this point.
            setupHlpLib = IntPtr.Zero;
            UnsafeNativeMethods.FreeLibrary(sptdlib);
            sptdlib = IntPtr.Zero;
        }

        /// <summary>
        /// Has no handle check and relies on GetVarImp being bound by Init. PtrToStringUni turns a
        /// zero pointer into null, so callers can receive null instead of a string.
        /// </summary>
        public static string GetVar(int var)
        {
            string varValueStr = Marshal.PtrToStringUni(GetVarImp(var));
            return varValueStr;
        }

        /// <summary>
        /// Returns false when the library is not loaded or when Activate leaves a connection-error
        /// code in slot 10. Any other code, including other failures, returns true.
        /// </summary>
        public static bool ActivateFree()
        {
            if (setupHlpLib == IntPtr.Zero)
                return false;

            // Slot 11 is set to "1" and slots 12 and 13 are cleared. TryActivateBySerial instead
            // writes "3", the serial and slot 14 before calling the same Activate export.
            SetVar(11, "1");
            SetVar(12, "");
            SetVar(13, "");
            Activate(IntPtr.Zero, 0);
            // Example: if Activate leaves "13" in slot 10, the registry value ConnFailedFor under
            // Analytics receives the install category and the method returns false; a result of
            // "2" returns true.
            if (IsConnectionErrorResult(GetVar(10)))
            {
                JalraLia.NET.Common.Utils.RegistryHelper.SetString("Analytics", "ConnFailedFor", Helper.GetAnalyticsInstallCategory());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string when the library is not loaded; otherwise GetLicenseInfo fills
        /// slot 16, which is returned as is.
        /// </summary>
        public static string GetSystemId()
        {
            if (setupHlpLib == IntPtr.Zero)
                return "";

            GetLicenseInfo(IntPtr.Zero, 0);
            return GetVar(16);
        }

        /// <summary>
        /// Slot 10 does double duty. It carries the serial into CheckSerialNumber and is then read
        /// back as that check's result, which later Activate also overwrites with its own result
        /// code.
        /// </summary>
        public static string TryActivateBySerial(string serial)
        {
            SetVar(10, serial);
            CheckSerialNumber(IntPtr.Zero, 0);
            string serialIsCorrect = GetVar(10);
            // Only the exact string "1" counts as a valid serial; any other result, including
            // null, skips activation.
            if (serialIsCorrect == "1")
            {
                SetVar(11, "3");
                SetVar(12, serial);
                SetVar(13, "");
                SetVar(14, "1");
                Activate(IntPtr.Zero, 0);
                return GetVar(10);
            }

            // A rejected serial returns "1" without calling Activate. The library handle is never
            // checked, so calling this before Init succeeds throws.
            return "1"; //ERROR
        }

        /// <summary>
        /// Exact ordinal string match against three codes. Null, padded values such as " 6" and
        /// values with leading zeros such as "06" all return false.
        /// </summary>
        public static bool IsConnectionErrorResult(string res)
        {
            return res == "6" || res == "13" || res == "25";
        }

        /// <summary>
        /// Input goes in slot 11 and the result is read from slot 12, the same slots the activation
        /// helpers use. A value left there by an earlier call is overwritten.
        /// </summary>
        public static string EncryptString(string input)
        {
            SetVar(11, input);
            EncryptStringHlp(IntPtr.Zero, 0);
            return GetVar(12);
        }

        /// <summary>
        /// Mirrors EncryptString through the same two slots, but calls the export DecryptString,
        /// bound in Init under the field name DecryptStringHlp.
        /// </summary>
        public static string DecryptString(string input)
        {
            SetVar(11, input);
            DecryptStringHlp(IntPtr.Zero, 0);
            return GetVar(12);
        }
    }
}
