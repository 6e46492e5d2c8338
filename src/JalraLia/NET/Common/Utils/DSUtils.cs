/*
 * Static helpers for a WPF desktop program: turning keyboard keys into characters and scan codes
 * through user32, checking email, SMTP user and host names, choosing and creating unique file
 * names, testing folder write and access rights, parsing dates, hashing, Base64, bit and
 * window-message packing, and copying or waiting for files. Most methods are independent and keep
 * no state. Two static members do carry state across calls: CachedDateTimeFormat, filled by
 * ParseDateTimeFromString, and HasAttributeCache, filled by HasAttributeDefined. The file helpers
 * either report failures through DTMessageBox with DTLocalization texts and return false, null or
 * an unchanged input, or let exceptions reach the caller, so each method's own failure path
 * matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.ServiceModel;
using System.Linq;
using System.Text;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text.RegularExpressions;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.UserSecurity;
using System.ComponentModel.DataAnnotations;
using System.Windows.Forms;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Utils.Clases;
using System.Collections;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;

namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// All members are static except GetMD5Hash, which needs an instance.
    /// </summary>
    public class DSUtils
    {
        public const string NewLineSymbols = "\r\n";

        #region Keys converters
        /// <summary>
        /// Mirrors the Win32 MAPVK translation modes taken by MapVirtualKey; in this class only
        /// MAPVK_VK_TO_VSC is used, by GetScanCodeFromKey.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
            MAPVK_VK_TO_VSC_EX = 0x4,
        }

        /// <summary>
        /// ToUnicode turns a virtual key, its scan code and a 256-byte keyboard state into text in
        /// pwszBuff; it returns the count of UTF-16 units written, 0 for none, or a negative value
        /// for a dead key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeConst = 64)] StringBuilder pwszBuff, int cchBuff, uint wFlags);


        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);


        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Reads the live keyboard state first, so held modifiers and toggles such as Shift or Caps
        /// Lock shape the result; with Shift down, the '1' key on a US layout gives '!'. A dead key
        /// (-1) or no translation (0) leaves the result as '\0'.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            char ch = '\0';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // Win32 keyboard state arrays always hold one byte per virtual key, 256 in all.
            Byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = GetScanCodeFromKey(key);
            // The capacity of 2 is passed as cchBuff, so ToUnicode writes at most two UTF-16
            // units.
            StringBuilder stringBuilder = new System.Text.StringBuilder(2);


            // The unchecked cast keeps the bits of the int virtual-key code as a uint, and wFlags
            // 0 asks for the default translation.
            switch (ToUnicode(unchecked((uint)virtualKey), scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0))
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                // A count above 1 means more than one unit was written, for example a surrogate
                // pair or a dead key that could not combine with this key; only the first unit is
                // returned.
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }

        /// <summary>
        /// Keys named in the switch get a fixed scan code; every other key falls back to
        /// MapVirtualKey with MAPVK_VK_TO_VSC, which yields 0 when the key has no scan code.
        /// GetCharFromKey passes the result straight to ToUnicode.
        /// </summary>
        public static uint GetScanCodeFromKey(Key key)
        {
            #region switchStatment
            switch (key)
            {
                case Key.RightCtrl:
                    return 0x9D;

                case Key.RightAlt:
                    return 0xB8;

                case Key.LWin:
                    return 0xDB;

                case Key.RWin:
                    return 0xDC;


                case Key.Insert:
                    return 0xD2;

                case Key.Delete:
                    return 0xD3;

                case Key.Home:
                    return 0xC7;

                case Key.End:
                    return 0xCF;

                case Key.PageUp: return 0xC9;

                case Key.PageDown: return 0xD1;

                case Key.Up: return 0xC8;

                case Key.Down: return 0xD0;

                case Key.Left: return 0xCB;

                case Key.Right: return 0xCD;

                case Key.Divide: return 0xB5;

                case Key.OemBackslash: return 0x2B;


                case Key.MediaPreviousTrack: return 0x90;

                case Key.MediaStop: return 0xA4;

                case Key.MediaPlayPause: return 0xA2;

                case Key.MediaNextTrack: return 0x99;

                case Key.VolumeMute: return 0xA0;

                case Key.VolumeDown: return 0xAE;

                case Key.VolumeUp: return 0xB0;

                case Key.BrowserHome: return 0xB2;

                case Key.BrowserSearch: return 0xE5;

                case Key.BrowserFavorites: return 0xE6;

                case Key.BrowserRefresh: return 0xE7;

                case Key.BrowserStop: return 0xE8;

                case Key.BrowserForward: return 0xE9;

                case Key.BrowserBack: return 0xEA;

                case Key.LaunchMail: return 0xEC;

                case Key.SelectMedia: return 0xED;

                case Key.Apps: return 0xDD;

                case Key.Pause: return 0xC5;

                case Key.Cancel: return 0xC6;

                case Key.Snapshot: return 0xB7;

                case Key.LaunchApplication1: return 0xEB;

                case Key.LaunchApplication2: return 0xA1;

                default:
                    // KeyInterop converts the WPF Key to its Win32 virtual-key code before the
                    // lookup.
                    return MapVirtualKey((uint)KeyInterop.VirtualKeyFromKey(key), MapType.MAPVK_VK_TO_VSC);
            }
            #endregion
        }

        #endregion

        /// <summary>
        /// SendMessage and FindWindow are used only by TryCloseFolderBrowserDialog.
        /// </summary>
        [DllImport("user32.DLL", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Frees the GDI bitmap handle that GetImageSourceFromFile gets from Bitmap.GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        private const int WM_CLOSE = 0x0010;

        public static bool CheckEmail(string email)
        {
            if (null == email || 0 == email.Length || 255 < email.Length)
                return false;

            int splitter_pos = email.IndexOf('@');
            if (-1 == splitter_pos || 0 == splitter_pos || 64 < splitter_pos || splitter_pos == email.Length - 1)
                return false;

            if (-1 != email.IndexOf('@', splitter_pos + 1))
                return false;

            string local_part = email.Substring(0, splitter_pos);
            local_part = local_part.ToLower();
            /*------------------------------------------------------------------------
            Local part of email can contain 'nontrivial' characters iff
            it's enclosed in quotes (that's what RFCs say).
            Here is an example:
            !#$%&'*+-/=?^_`.{|}~ 0123456789 abcdefghijklmnopqrstuvwxyz
            All the characters except whitespaces should pass these tests.
            In the same time you should know 'special' characters that never
            occur in good Email ids and 'bad' patterns that also won't happen
            here - to include validation of it...
            ------------------------------------------------------------------------*/
            string AllowedChars0 = "0123456789abcdefghijklmnopqrstuvwxyz!#$%&'*+-/=?^_`{|}~.";
            // Any character outside the set, such as a space or a double quote, fails the address.
            if (FindFirstNotOf(local_part, AllowedChars0).HasValue)
                return false;

            //'.'-s
            int first_pos = local_part.IndexOf('.');
            // Walks every dot of the local part: a dot at either end, or directly followed by
            // another dot, fails.
            while (-1 != first_pos)
            {
                if (0 == first_pos || first_pos == local_part.Length - 1)
                    return false;

                if (local_part.IndexOf('.', first_pos + 1) == (first_pos + 1))
                    return false;

                first_pos = local_part.IndexOf('.', first_pos + 1);
            }

            string domain = email.Substring(splitter_pos + 1);
            domain = domain.ToLower();

            // The domain allows only letters, digits, hyphen and dot; the loop below constrains
            // the position of dots only.
            string AllowedChars1 = "0123456789abcdefghijklmnopqrstuvwxyz-.";

            if (FindFirstNotOf(domain, AllowedChars1).HasValue)
                return false;

            // '.'-s
            first_pos = domain.IndexOf('.');

            // A domain without any dot is rejected, so single-label hosts fail.
            if (-1 == first_pos)
                return false;
            while (-1 != first_pos)
            {
                if (0 == first_pos || first_pos == domain.Length - 1)
                    return false;

                if (domain.IndexOf('.', first_pos + 1) == (first_pos + 1))
                    return false;

                first_pos = domain.IndexOf('.', first_pos + 1);
            }

            return true;
        }

        /// <summary>
        /// Looser than CheckEmail: only the character set is tested, with '@' added, so 'user@host'
        /// and 'user' both pass while any space fails; there are no dot, '@' count or length rules.
        /// </summary>
        public static bool CheckSmtpUserName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            name = name.ToLower();
            string AllowedChars0 = "0123456789abcdefghijklmnopqrstuvwxyz!#$%&'*+-/=?^_`{|}~.@";
            if (FindFirstNotOf(name, AllowedChars0).HasValue)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the index of the first character of source that does not occur in chars, or null
        /// when every character does. Example: ('ab!', 'ab') gives 2. An empty source gives null,
        /// an empty chars gives 0 for any non-empty source, and a null source throws on the Length
        /// access.
        /// </summary>
        public static int? FindFirstNotOf(string source, string chars)
        {
            if (0 == source.Length)
                return null;

            if (0 == chars.Length)
                return 0;

            for (int i = 0; i < source.Length; i++)
            {
                if (-1 == chars.IndexOf(source[i]))
                    return i;
            }
            return null;
        }

        /// <summary>
        /// This returns null for a missing file or a load error, and the error is only traced. The
        /// GDI+ bitmap and its GDI handle are released once the WPF source has been built.
        /// </summary>
        public static BitmapSource GetImageSourceFromFile(string fileName)
        {
            // A blank name or a path with no file behind it goes straight to the null return
            // without raising.
            if (!string.IsNullOrWhiteSpace(fileName) && new FileInfo(fileName).Exists)
            {
                try
                {
                    using (var bitmap = (Bitmap)Bitmap.FromFile(fileName, useEmbeddedColorManagement: true))
                    {
                        IntPtr hBitmap = bitmap.GetHbitmap();
                        try
                        {
                            // Int32Rect.Empty asks for the whole bitmap, and empty size options
                            // keep its pixel size.
                            return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        }
                        finally
                        {
                            // Runs whether the conversion succeeds or throws, so the HBITMAP from
                            // GetHbitmap is freed in both cases.
                            DeleteObject(hBitmap);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.TraceWrite("Got exception in GetImageSourceFromFile for filename: " + fileName);
                    Tracer.TraceException(ex, "GetImageSourceFromFile");
                }
            }
            return null;
        }

        /// <summary>
        /// Opens the Uri by its OriginalString, the text as it was given rather than a normalized
        /// form; a null uri throws here, before the try of the string overload.
        /// </summary>
        public static void GoUrl(Uri uri)
        {
            GoUrl(uri.OriginalString);
        }

        /// <summary>
        /// Hands the url to Process.Start as the file name; a failure is traced and swallowed, so
        /// callers get no signal that nothing opened.
        /// </summary>
        public static void GoUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = url });
            }
            catch (Exception ex)
            {
                Tracer.TraceWrite("GoUrl exception. URL:" + url);
                Tracer.TraceException(ex, "GoUrl");
            }
        }

        /// <summary>
        /// Gets a unique name by appending (1, 2, 3, 4...) to the current name
        /// </summary>
        /// <param name="nameList"></param>
        /// <param name="currentName"></param>
        /// <returns></returns>
        public static string GetUniqueNameForList(List<string> nameList, string currentName)
        {
            // Tests the plain name first, then 'name (1)', 'name (2)' and so on against the list
            // with its default string comparison. Example: list {'Report', 'Report (1)'} with
            // 'Report' gives 'Report (2)'; a list without 'Report' gives 'Report' unchanged.
            var newName = currentName;

            for (int duplicateCounter = 1; duplicateCounter < 9999; duplicateCounter++)
            {
                if (!nameList.Contains(newName))
                    break;

                newName = string.Format("{0} ({1})", currentName, duplicateCounter);
            }
            return newName;
        }

        /// <summary>
        /// Generating unique filename in the given folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName">example: "image.jpg"</param>
        /// <returns>Full path other wise empty string</returns>
        public static string GetUniqueFileName(string folder, string fileName)
        {
            // Candidates are 'name.ext', then 'name 1.ext', 'name 2.ext' and so on, each joined to
            // folder with Path.Combine and compared exactly against the paths Directory.GetFiles
            // returns, which are built from the folder string as given. Example: with image.jpg
            // and image 1.jpg present, the result is folder\image 2.jpg.
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);

            // When the folder is missing, the bare fileName comes back, not a full path, and no
            // candidate is tested.
            if (!Directory.Exists(folder))
                return fileName;

            //sample full path: "myfolder1/image1.jpg"
            HashSet<string> files = new HashSet<string>(Directory.GetFiles(folder));
            for (int duplicateCounter = 0; duplicateCounter < 9999; duplicateCounter++)
            {
                string newfileName = (duplicateCounter == 0) ? fileName : string.Format("{0} {1}{2}", fileNameWithoutExtension, duplicateCounter, extension);
                string fullPath = Path.Combine(folder, newfileName);

                if (!files.Contains(fullPath))
                    return fullPath;
            }
            // An empty string comes back only when all 9999 candidates already exist.
            return "";
        }

        /// <summary>
        /// Same search as GetUniqueFileName, but the number goes in parentheses: 'image.jpg',
        /// 'image (1).jpg', 'image (2).jpg'. It only picks a path and creates nothing;
        /// CreateFileWithUniqueName is the variant that also creates the file.
        /// </summary>
        public static string GetUniqueFileNameWithParentheses(string folder, string fileName)
        {
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);

            if (!Directory.Exists(folder))
                return fileName;

            //sample full path: "myfolder1/image1 (1).jpg"
            HashSet<string> files = new HashSet<string>(Directory.GetFiles(folder));
            for (int duplicateCounter = 0; duplicateCounter < 9999; duplicateCounter++)
            {
                string newfileName = (duplicateCounter == 0) ? fileName : string.Format("{0} ({1}){2}", fileNameWithoutExtension, duplicateCounter, extension);
                string fullPath = Path.Combine(folder, newfileName);

                if (!files.Contains(fullPath))
                    return fullPath;
            }
            return "";
        }

        /// <summary>
        /// Creating a file with a unique name in the given folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName">example: "image.jpg"</param>
        /// <returns>Full path of the created file, otherwise null</returns>
        public static string CreateFileWithUniqueName(string folder, string fileName, bool canTrace = true)
        {
            try
            {
                // Picks names as GetUniqueFileNameWithParentheses does, but without a
                // folder-exists check, so a missing folder surfaces as DirectoryNotFoundException
                // from Directory.GetFiles and is reported below.
                if (canTrace)
                {
                    Tracer.TraceWrite("CreateFileWithUniqueName");
                    Tracer.TraceWrite("folder: " + folder);
                    Tracer.TraceWrite("fileName: " + fileName);
                }

                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
                string extension = Path.GetExtension(fileName);

                //sample full path: "myfolder1/image1 (1).jpg"
                HashSet<string> files = new HashSet<string>(Directory.GetFiles(folder));
                for (int duplicateCounter = 0; duplicateCounter < 9999; duplicateCounter++)
                {
                    string newfileName = (duplicateCounter == 0) ? fileName : string.Format("{0} ({1}){2}", fileNameWithoutExtension, duplicateCounter, extension);
                    string fullPath = Path.Combine(folder, newfileName);

                    if (!files.Contains(fullPath))
                    {
                        // CreateNew makes creation fail with IOException if a file of that name
                        // appeared after the listing, instead of overwriting it; the empty file is
                        // closed at once so the caller can open it.
                        new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write).Close();
                        return fullPath;
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Folders under the shared Public Documents path go through
                // CheckWinDefenderAndShowMessage, which may show a localized text in place of the
                // one passed.
                if (folder.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)))
                {
                    CheckWinDefenderAndShowMessage("Write error for : " + folder + @"\" + fileName);
                }
                else
                {
                    DTMessageBox.Show("No access to: " + folder, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return null;
            }
            catch (DirectoryNotFoundException)
            {
                // DirectoryNotFoundException and DriveNotFoundException derive from IOException,
                // so their catch blocks must stay above the IOException one to be reached.
                DTMessageBox.Show("Directory not found: " + folder, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            catch (DriveNotFoundException)
            {
                DTMessageBox.Show("Root drive not found for: " + folder, MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
            catch (IOException)
            {
                if (folder.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)))
                {
                    CheckWinDefenderAndShowMessage("Write error for : " + folder + @"\" + fileName);
                }
                else
                {
                    DTMessageBox.Show("Write error for : " + folder + @"\" + fileName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return null;
            }
            catch (Exception)
            {
                if (folder.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments)))
                {
                    CheckWinDefenderAndShowMessage("Write error for : " + folder + @"\" + fileName);
                }
                else
                {
                    DTMessageBox.Show("Write error for : " + folder + @"\" + fileName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return null;
            }

            // Reached only when all 9999 candidate names exist; it sits outside the try, so no
            // catch block turns it into a message and a null return.
            throw new Exception("Could not create unique filename");
        }

        /// <summary>
        /// Shows one error box: a localized text when RegistryHelper.GetWinDefenderControlledFolder
        /// returns true, otherwise the message passed in.
        /// </summary>
        public static void CheckWinDefenderAndShowMessage(string message)
        {
            if (RegistryHelper.GetWinDefenderControlledFolder())
            {
                DTMessageBox.Show(DTLocalization.GetString(6654), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                DTMessageBox.Show(message, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks to see if a file or folder name is valid.
        /// </summary>
        /// <param name="filename">file or folder name to check (not full path)</param>
        /// <returns>true if the file or folder name is valid</returns>
        public static bool IsFileFolderNameValid(string filename)
        {
            // Rejects null, empty, and any name holding one of the nine characters in
            // invalidChars; nothing else is tested, so 'report.txt' and 'a b' pass while 'a:b'
            // fails.
            if (String.IsNullOrEmpty(filename))
                return false;
            string invalidChars = "/\\:*?\"<>|";
            for (int i = 0; i < invalidChars.Length; i++)
            {
                if (filename.Contains(invalidChars.ElementAt(i)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of value with SHA-256 and returns 64 lowercase hex characters,
        /// two per byte from the 'x2' format; a null value throws in GetBytes.
        /// </summary>
        public static string sha256_hash(string value)
        {
            StringBuilder Sb = new StringBuilder();

            using (SHA256 hash = SHA256Managed.Create())
            {
                Encoding enc = Encoding.UTF8;
                Byte[] result = hash.ComputeHash(enc.GetBytes(value));

                foreach (Byte b in result)
                    Sb.Append(b.ToString("x2"));
            }

            return Sb.ToString();
        }

        /// <summary>
        /// Rejects all-digit names, names that start or end with '-', and any character other than
        /// ASCII letters, digits and '-'. Examples: 'PC-01' passes, '1234' and 'pc-' fail. A null
        /// hostname throws at Trim.
        /// </summary>
        public static bool IsNetBiosNameValid(string hostname)
        {
            Regex haveNumbersOnly = new Regex(@"^[0-9]+$", RegexOptions.IgnoreCase);

            if (haveNumbersOnly.IsMatch(hostname.Trim()))
                return false;

            if (hostname.StartsWith("-") || hostname.EndsWith("-"))
                return false;

            Regex haveSymbolsOnly = new Regex(@"^[a-z0-9\-]+$", RegexOptions.IgnoreCase); // Client service are 1-15 alphanumeric characters, and - is an acceptable character in the middle of the name
            return haveSymbolsOnly.IsMatch(hostname.Trim());
        }

        /// <summary>
        /// Tests directory of the provided path to see if it is writable. If the path is not a folder, it is treated as a file and tested.
        /// If the directory does not exist, prompt the user to create it.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool TryCreateFolderAndFile(string path, bool verbose = true)
        {
            Tracer.TraceWrite($"TryCreateFolderAndFile path: {path}");
            // For 'C:\data\out.csv' dirName is 'C:\data'; for a root such as 'C:\' it is null, and
            // the write test below then uses path itself as the folder.
            string dirName = Path.GetDirectoryName(path);

            // folder or part of folder path does not exist
            if (!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
            {
                // With verbose off there is no prompt and the folder is created silently; with
                // verbose on, any answer other than Yes returns false with nothing created.
                if (verbose && DTMessageBox.Show(DTLocalization.GetString(4363), DTLocalization.GetString(5113), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return false;
                }

                try
                {
                    Directory.CreateDirectory(dirName);
                }
                catch (UnauthorizedAccessException)
                {
                    if (verbose)
                    {
                        DTMessageBox.Show(DTLocalization.GetString(4180), DTLocalization.GetString(4276), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                }
                catch (Exception ex)
                {
                    Tracer.TraceWrite("TryCreateFolderAndFile got general wrapped exception");
                    Tracer.TraceException(ex, "TryCreateFolderAndFile");

                    if (verbose)
                    {
                        DTMessageBox.Show(DTLocalization.GetString(8503), DTLocalization.GetString(4180), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return false;
                }
            }

            try
            {
                string folderPath = dirName;
                if (string.IsNullOrEmpty(dirName))
                {
                    folderPath = path;
                }

                // A GUID name keeps clear of existing files; creating and then deleting it shows
                // that the folder allows both writing and deleting, and leaves nothing behind.
                var tmpFilename = Path.Combine(folderPath, Guid.NewGuid().ToString() + ".tmp");

                using (File.Create(tmpFilename)) { } // Create temp file in path
                File.Delete(tmpFilename); // Remove temp file
            }
            catch (UnauthorizedAccessException)
            {
                if (verbose)
                {
                    DTMessageBox.Show(DTLocalization.GetString(9144), DTLocalization.GetString(4276), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false; // Can't write to folder.
            }
            catch (Exception)
            {
                if (verbose)
                {
                    DTMessageBox.Show(DTLocalization.GetString(8503), DTLocalization.GetString(4180), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the name without directory or extension, or an empty string when no file exists
        /// at path; 'C:\a\b.txt' gives 'b' only if that file is present.
        /// </summary>
        public static string GetFileNameWithoutExtension(string path)
        {
            string pathWithoutExtension = string.Empty;
            var fileInfo = new FileInfo(path);
            if (fileInfo.Exists)
            {
                pathWithoutExtension = Path.GetFileNameWithoutExtension(fileInfo.Name);
            }
            return pathWithoutExtension;
        }

        /// <summary>
        /// Treats the array as a zero-terminated UTF-16 buffer: each value becomes one char up to
        /// the first 0. Example: {72, 105, 0, 65} gives 'Hi'.
        /// </summary>
        public static string GetStringFromUshortArray(ushort[] ushortArray)
        {
            var str = new StringBuilder();
            foreach (ushort u in ushortArray)
            {
                if (u == 0)
                {
                    break;
                }
                str.Append((char)u);
            }
            return str.ToString();
        }

        /// <summary>
        /// Encodes the raw UTF-16 code units, two bytes per char in memory order, not UTF-8: 'Hi'
        /// becomes four bytes and then an eight-character Base64 string. Null or empty input is
        /// returned unchanged.
        /// </summary>
        public static string StrToBase64(string sText)
        {
            if (string.IsNullOrEmpty(sText))
            {
                return sText;
            }

            var bytes = new byte[sText.Length * sizeof(char)];
            Buffer.BlockCopy(sText.ToCharArray(), 0, bytes, 0, 
                bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Разшифровка из Base64
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        public static string Base64ToStr(string sText)
        {
            // Reverses StrToBase64 by copying the decoded bytes back into chars two at a time;
            // text that was encoded from UTF-8 bytes decodes to different characters.
            byte[] bytes = Convert.FromBase64String(sText);
            char[] r = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, r, 0, bytes.Length);
            return new string(r);
        }


        /// <summary>
        /// Opens the WinForms folder picker at currentPath; cancelling or closing it returns
        /// currentPath unchanged.
        /// </summary>
        public static string BrowseFolder(string currentPath)
        {
            using (var folderDlg = new FolderBrowserDialog())
            {
                folderDlg.SelectedPath = currentPath;

                if (folderDlg.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        return folderDlg.SelectedPath;
                    }
                    catch (Exception)
                    {
                        //No permissions to access this folder so we just proceed with original path
                        DTMessageBox.Show(DTLocalization.GetString(6280), MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
            }
            return currentPath;
        }

        public static bool IsDirectoryEmpty(string path)
        {
            // EnumerateFileSystemEntries is lazy, so Any stops at the first file or subfolder
            // instead of listing the whole folder; a missing folder throws.
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public static void TryCloseFolderBrowserDialog()
        {
            // #32770 is default non-customizable Windows classname for SaveFileDialog and OpenFileDialog. Result of SPY++ testing.
            IntPtr hWnd = FindWindow("#32770", null);

            // FindWindow returns a single matching top-level window, so at most one dialog is
            // closed per call; SendMessage waits until that window has handled WM_CLOSE.
            if (hWnd != IntPtr.Zero)
            {
                SendMessage(hWnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Takes the date from startDate and hours, minutes and seconds from startTime;
        /// milliseconds are dropped and Kind is Unspecified. Example: 2021-02-26 00:00 with
        /// 1900-01-01 20:15:30 gives 2021-02-26 20:15:30.
        /// </summary>
        public static DateTime MergeDateTime(DateTime startDate, DateTime startTime)
        {
            return new DateTime(startDate.Year, startDate.Month, startDate.Day, startTime.Hour, startTime.Minute, startTime.Second);
        }

        #region Security Settings

        /// <summary>
        /// Refuses paths equal to one of CurrentUserSecurity.KnownFolderPaths, compared
        /// case-insensitively as whole strings, then asks HasAccess with no specific rights. Each
        /// refusal and any exception shows a warning and returns false; the {0} in the localized
        /// text is replaced by the path.
        /// </summary>
        public static bool CheckUserAccessRights(string selectedPath)
        {
            try
            {
                var security = new CurrentUserSecurity();
                if (security.KnownFolderPaths.Contains(selectedPath, StringComparer.OrdinalIgnoreCase))
                {
                    DTMessageBox.Show(DTLocalization.GetString(6091), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (!security.HasAccess(new DirectoryInfo(selectedPath), (FileSystemRights)0))
                {
                    DTMessageBox.Show(DTLocalization.GetString(8829).Replace("{0}", selectedPath), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            catch (Exception)
            {
                DTMessageBox.Show(DTLocalization.GetString(8829).Replace("{0}", selectedPath), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern with FileSystemRights.Read and without the known-folder check; an exception
        /// counts as no access.
        /// </summary>
        public static bool CheckUserReadRights(string selectedPath)
        {
            try
            {
                var security = new CurrentUserSecurity();
                if (!security.HasAccess(new DirectoryInfo(selectedPath), FileSystemRights.Read))
                {
                    DTMessageBox.Show(DTLocalization.GetString(8829).Replace("{0}", selectedPath), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

            }
            catch (Exception)
            {
                DTMessageBox.Show(DTLocalization.GetString(8829).Replace("{0}", selectedPath), MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        public static bool IsUnc(string path)
        {
            // UNC paths have a root starting with two backslashes; failing that, a drive whose
            // DriveType is Network, such as a mapped share, also counts.
            var root = Path.GetPathRoot(path);
            if (root.StartsWith(@"\\"))
            {
                return true;
            }

            var drive = new DriveInfo(root);
            if (drive.DriveType == DriveType.Network)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A non-UNC path is a partition root when DirectoryInfo finds no parent, e.g. 'C:\';
        /// 'C:\data' has a parent and gives false. Any path starting with two backslashes gives
        /// false.
        /// </summary>
        public static bool IsRootOfPartition(string path)
        {
            if (!path.StartsWith(@"\\")) //Ordinary Network path looks like \\server\share\
            {
                DirectoryInfo dir = new DirectoryInfo(path);
                if (dir.Parent == null)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        public static DateTime GetNowDateTimeMovedForward(long getPeriodInMinutes)
        {
            // Uses local time; a negative period moves backwards.
            return DateTime.Now.AddMinutes(getPeriodInMinutes);
        }

        /// <summary>
        /// 'C:\a\b.txt' gives 'C:\a\' with the trailing backslash added; null, empty or whitespace
        /// gives null.
        /// </summary>
        public static string GetNormalizedPathWithoutFileName(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            return Path.GetDirectoryName(path) + @"\";
        }

        /// <summary>
        /// 'host:8080' sets hostName to 'host' and port to 8080. Without a colon, or with more than
        /// one such as an IPv6 address, hostName is the whole string and port keeps its value. A
        /// non-numeric port after a single colon sets port to 0, because TryParse writes 0 on
        /// failure.
        /// </summary>
        public static void ParseHostString(string hostString, ref string hostName, ref int port)
        {
            hostName = hostString;

            if (hostString.Contains(":"))
            {
                var parts = hostString.Split(':');
                if (parts.Length == 2)
                {
                    hostName = parts[0];
                    int.TryParse(parts[1], out port);
                }
            }
        }

        /// <summary>
        /// Last pattern from the list in ParseDateTimeFromString that matched; static, so it is
        /// shared by every caller, and it starts as null.
        /// </summary>
        static string CachedDateTimeFormat = null;

        /// <summary>
        /// Tries in order: culture-aware DateTime.TryParse, the cached pattern, then each listed
        /// pattern with the invariant culture, caching the first that matches. Month-first patterns
        /// come before day-first ones, so '03/04/2008' that the current culture cannot parse is
        /// read as March 4.
        /// </summary>
        public static bool ParseDateTimeFromString(string strDateTime, out DateTime rDateTime)
        {
            if (DateTime.TryParse(strDateTime, out rDateTime))
            {
                return true;
            }

			// Once a pattern is cached, later strings in the same layout skip the list; a string
			// in another layout falls through to the full scan, which may replace the cache.
			if (DateTime.TryParseExact(strDateTime, CachedDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out rDateTime))
			{
				return true;
			}
			//These patterns will be used up to the first match to create a cache
			string[] patterns = new string[] {
                    "MM/dd/yyyy", "M/d/yyyy", "MM/d/yyyy", "M/dd/yyyy", // 10/30/2008, 2/1/2008, 10/3/2009, 1/23/2008 
                    "dd/MM/yyyy", "d/M/yyyy", "dd/M/yyyy", "d/MM/yyyy", // 30/10/2008, 1/2/2008 , 03/9/2008, 2/1/2009  
                    "yyyy/M/d", "yyyy/MM/dd", "yyyy/MM/d", "yyyy/M/dd", // 2008/10/30, 2008/2/1 , 2008/9/03, 2008/1/2 

                    "M-d-yyyy", "MM-dd-yyyy", "M-d-yyyy", "M-d-yyyy", // 10/30/2008, 2/1/2008, 10/3/2008, 1/23/2008 
                    "d-M-yyyy", "dd-MM-yyyy", "dd-M-yyyy", "d-MM-yyyy", // 30/10/2008, 1/2/2008 , 03/9/2008, 2/1/2009  
                    "yyyy-M-d", "yyyy-MM-dd", "yyyy-MM-d", "yyyy-M-dd", // 2008/10/30, 2008/2/1 , 2008/9/03, 2008/1/2 

                    "M.d.yyyy", "MM.dd.yyyy", "MM.d.yyyy", "M.dd.yyyy", // 10/30/2008, 2/1/2008, 10/3/2008, 1/23/2008 
                    "d.M.yyyy", "dd.MM.yyyy", "dd.M.yyyy", "d.MM.yyyy", // 30/10/2008, 1/2/2008 , 03/9/2008, 2/1/2009  
                    "yyyy.M.d", "yyyy.MM.dd", "yyyy.MM.d", "yyyy.M.dd", // 2008/10/30, 2008/2/1 , 2008/9/03, 2008/1/2 

                    "M,d,yyyy", "MM,dd,yyyy", "MM,d,yyyy", "M,dd,yyyy", // 10/30/2008, 2/1/2008, 10/3/2008, 1/23/2008 
                    "d,M,yyyy", "dd,MM,yyyy", "dd,M,yyyy", "d,MM,yyyy", // 30/10/2008, 1/2/2008 , 03/9/2008, 2/1/2009  
                    "yyyy,M,d", "yyyy,MM,dd", "yyyy,M,d", "yyyy,M,d", // 2008/10/30, 2008/2/1 , 2008/9/03, 2008/1/2 

                    "M d yyyy", "MM dd yyyy", "MM d yyyy", "M dd yyyy", // 10/30/2008, 2/1/2008, 10/3/2008, 1/23/2008 
                    "d M yyyy", "dd MM yyyy", "dd M yyyy", "d MM yyyy", // 30/10/2008, 1/2/2008 , 03/9/2008, 2/1/2009  
                    "yyyy M d", "yyyy MM dd", "yyyy MM d", "yyyy M dd", // 2008/10/30, 2008/2/1 , 2008/9/03, 2008/1/2 
                    
                    "MM/dd/yyyy HH:mm", "MM/dd/yyyy H:mm", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy H:mm:ss", // 2/26/2021 20:00
                };

            // After a total failure rDateTime ends as DateTime.MinValue.
            rDateTime = DateTime.MinValue;
            foreach (var pattern in patterns)
            {
                if (DateTime.TryParseExact(strDateTime, pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out rDateTime))
                {
                    CachedDateTimeFormat = pattern;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hashes the Encoding.Unicode (UTF-16) bytes with MD5, unlike sha256_hash, which uses
        /// UTF-8; the result is 32 lowercase hex characters.
        /// </summary>
        public string GetMD5Hash(string value)
        {
            StringBuilder Sb = new StringBuilder();

            using (MD5 hash = MD5.Create())
            {
                foreach (Byte b in hash.ComputeHash(Encoding.Unicode.GetBytes(value)))
                    Sb.Append(b.ToString("x2"));
            }

            return Sb.ToString();
        }

        /// <summary>
        /// Sets or clears one bit of value in place. BitArray numbers bits from the lowest bit of
        /// the first byte, and BitConverter on a little-endian machine puts the low byte first, so
        /// index 0 is the least significant bit: value 0 with index 3 becomes 8. Index -1 and
        /// indexes of 64 or more leave value unchanged; other negative indexes throw from BitArray.
        /// </summary>
        public static void SetBit(ref ulong value, int indexOfBit, bool bitValue = true)
        {
            if (-1 == indexOfBit)
                return;

            byte[] bytes = BitConverter.GetBytes(value);

            BitArray bits = new BitArray(bytes);
            if (indexOfBit >= bits.Length)
                return;

            bits[indexOfBit] = bitValue;

            bits.CopyTo(bytes, 0);

            value = BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// Move gui to monitor by id
        /// </summary>
        /// <param name="window">gui instance</param>
        /// <param name="monitorId">id of monitor [1..N]</param>
        /// <param name="maximize">if true resize gui</param>
        public static void MoveGUIToMonitor(Window window, int monitorId, bool maximize)
        {
            // Does nothing with a single screen or a monitorId past the screen count; monitorId 2
            // selects AllScreens[1]. With maximize, the window is sized to the working area, which
            // excludes the taskbar, instead of being put in a maximized state.
            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            int index = monitorId - 1;
            if ((screens.Length > 1) && (index < screens.Length))
            {
                var area = screens[index].WorkingArea;
                if (maximize)
                {
                    window.Left = area.Left;
                    window.Top = area.Top;
                    window.Width = area.Width;
                    window.Height = area.Height;
                }
                else
                {
                    window.Left = area.Left;
                    window.Top = area.Top;
                }
            }
        }

        /// <summary>
        /// Gives the Everyone group (WorldSid) full control of the file; SetAccessRule replaces
        /// existing allow rules for that group instead of adding beside them.
        /// </summary>
        public static void GrantAccess(string fullPath)
        {
            var fileSecurity = File.GetAccessControl(fullPath);

            fileSecurity.SetAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));

            File.SetAccessControl(fullPath, fileSecurity);
        }

        /// <summary>
        /// AddAccessRule merges the Everyone full-control rule with existing rules; the rule
        /// carries no inheritance flags, so it is not passed on to files and subfolders.
        /// </summary>
        public static void GrantAccessFolder(string fullPath)
        {
            var  directoryInfo = new DirectoryInfo(fullPath);

            var directorySecurity = directoryInfo.GetAccessControl();

            directorySecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));

            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        /// Remove all readonly attributes from all files and folder in target folder.
        /// </summary>
        /// <param name="di">Target folder.</param>
        public static void RemoveReadOnlyFlag(DirectoryInfo di)
        {
            // Removing readonly attribute
            // because of this no exception 
            foreach (var subDirInfo in di.GetDirectories())
                RemoveReadOnlyFlag(subDirInfo);

            // Files here are reset only after every subfolder below has been processed, depth
            // first.
            foreach (var fileInfo in di.GetFiles())
                fileInfo.Attributes = FileAttributes.Normal;

            // Setting Normal clears every other attribute too, such as Hidden or System, not only
            // ReadOnly.
            di.Attributes = FileAttributes.Normal;
        }

        /// <summary>
        /// Cache for HasAttributeDefined keyed by property and attribute type; Tuple compares both
        /// items by value, so the same pair looked up again hits the same entry for the life of the
        /// process.
        /// </summary>
        static Dictionary<Tuple<PropertyInfo, Type>, bool> HasAttributeCache = new Dictionary<Tuple<PropertyInfo, Type>, bool>();

        /// <summary>
        /// Returns false without caching when the class has no public property of that name;
        /// otherwise the answer is computed once per property and attribute type and then served
        /// from HasAttributeCache.
        /// </summary>
        public static bool HasAttributeDefined(Type classType, string propertyName, Type attributeType)
        {
            PropertyInfo property = classType.GetProperty(propertyName);
            if (property == null)
            {
                return false;
            }

            //Extracting attributes using reflection is a relatively slow process so we use a cache to speed it up
            bool result;
            if (HasAttributeCache.TryGetValue(Tuple.Create(property, attributeType), out result))
            {
                return result;
            }

            result = Attribute.IsDefined(property, attributeType);

            // Both true and false results are stored, so negative answers skip reflection on later
            // calls too.
            HasAttributeCache[Tuple.Create(property, attributeType)] = result;

            return result;
        }

        public static double GetDPICoefficient()
        {
            // Reads the non-public static DpiX of SystemParameters by reflection and divides by
            // 96, the WPF unit base: 144 DPI gives 1.5, 96 gives 1.0. If that member is absent,
            // GetProperty returns null and the call throws.
            int valueI = (int)typeof(SystemParameters).GetProperty("DpiX",
                BindingFlags.NonPublic | BindingFlags.Static).
                GetValue(null, null);
            return valueI / 96.0;
        }

        public static ulong GetUlongFromWMPayload(WindowMessageEvent payload)
        {
            ulong MaskHigh = 0xFFFFFFFF00000000; //LParam - high bits
            ulong MaskLow = 0x00000000FFFFFFFF; //WParam - low bits
            // Shifts LParam into the upper 32 bits and keeps the lower 32 of WParam; & binds
            // tighter than |, so each half is masked before they are combined. Example: LParam 1
            // and WParam 2 give 0x0000000100000002.
            return ((ulong)payload.LParam << 32) & MaskHigh | (ulong)payload.WParam & MaskLow; 
        }

        /// <summary>
        /// Copies the files of sourceDirName into destDirName, creating it if needed, and recurses
        /// into subfolders only when copySubDirs is true. Files are copied with overwrite false, so
        /// a name already in the destination throws IOException and stops the copy part way.
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName,
          bool copySubDirs)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            DirectoryInfo[] dirs = dir.GetDirectories();
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + sourceDirName);
            }
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, false);
            }
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Retries the open while it fails with IOException, for example when another process holds
        /// the file, sleeping waitStep milliseconds between tries; the defaults give 50 tries about
        /// 100 ms apart, roughly five seconds. Returns null when every try fails; other exceptions
        /// such as UnauthorizedAccessException are not caught. The caller owns and must dispose the
        /// returned stream.
        /// </summary>
        public static FileStream WaitForFile(string fullPath, FileMode mode = FileMode.Open, FileAccess access = FileAccess.Read, FileShare share = FileShare.Read, int maxNumberOfTries = 50 ,int waitStep = 100)
        {
            for (int numTries = 0; numTries < maxNumberOfTries; numTries++)
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(fullPath, mode, access, share);
                    return fs;
                }
                catch (IOException)
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                    Thread.Sleep(waitStep);
                }
            }

            return null;
        }

        /// <summary>
        /// Same retry loop as WaitForFile, but it waits with Task.Delay, so the calling thread is
        /// not blocked between tries.
        /// </summary>
        public static async Task<FileStream> WaitForFileAsync(string fullPath, FileMode mode = FileMode.Open, FileAccess access = FileAccess.Read, FileShare share = FileShare.Read, int maxNumberOfTries = 50, int waitStep = 100)
        {
            for (int numTries = 0; numTries < maxNumberOfTries; numTries++)
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(fullPath, mode, access, share);
                    return fs;
                }
                catch (IOException)
                {
                    if (fs != null)
                    {
                        fs.Dispose();
                    }
                    await Task.Delay(waitStep);
                }
            }

            return null;
        }

        /// <summary>
        /// True only when the Config value IsTransparencyEffects converts to true and the system is
        /// Windows 10 or later but not Windows 11 or later; the registry is read on every access.
        /// </summary>
        public static bool IsTransparencyEffect
        {
            get
            {
                return 
                    Convert.ToBoolean(RegistryHelper.GetValue("Config", "IsTransparencyEffects", 1))
                    && UACHelper.IsWindows10OrHigher()
                    && !UACHelper.IsWindows11OrHigher();
            }
        }
    }
}
