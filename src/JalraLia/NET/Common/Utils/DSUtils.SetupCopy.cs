/*
 * Turns a WPF `Key` into the character it types under the current keyboard state, using user32
 * calls, and checks the syntax of email addresses and SMTP user names. `GetCharFromKey` takes the
 * virtual-key code, a snapshot of all key states and a scan code from `GetScanCodeFromKey`, and
 * hands them to `ToUnicode`. `CheckEmail` first applies the length and '@' rules, then checks the
 * local part and the domain separately by character set and dot placement. `FindFirstNotOf` does
 * the character-set test for both checkers. No state is kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace JalraLia.NET.Common.Utils
{
    public class DSUtils
    {

        /// <summary>
        /// `ToUnicode` returns the number of UTF-16 units it wrote, 0 when the key has no
        /// translation, or a negative value for a dead key.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(
            uint wVirtKey, // virtual-key code
            uint wScanCode, // scancode
            byte[] lpKeyState, // key-state array
            [Out, MarshalAs(UnmanagedType.LPWStr, SizeParamIndex = 3)]
                        StringBuilder pwszBuff, // buffer for translated string
            int cchBuff, // size of buffer
            uint wFlags // behavior
            );


        /// <summary>
        /// Fills a 256-byte array, one byte per virtual-key code; a set high bit marks a key that
        /// is down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        /// <summary>
        /// Only `MAPVK_VK_TO_VSC` is used here, to turn a virtual-key code into a scan code.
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
        /// Returns '\0' when the key produces no character. With no modifiers down, `Key.A` yields
        /// 'a'; with Shift held, the snapshot makes it 'A'.
        /// </summary>
        public static char GetCharFromKey(Key key)
        {
            char ch = '\0';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = GetScanCodeFromKey(key);

            // The capacity of 2 is also passed as `cchBuff`, so `ToUnicode` writes at most two
            // UTF-16 units.
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            switch (result)
            {
                // A dead key (-1) and a key with no translation (0) both leave `ch` as '\0'.
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                // When two units are written, only the first is returned.
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }

        /// <summary>
        /// Keys in the table get a fixed scan code. Every other key goes through `MapVirtualKey`,
        /// which returns 0 when the key has no mapping.
        /// </summary>
        public static uint GetScanCodeFromKey(Key key)
        {
            switch (key)
            {
                case Key.RightCtrl: return 0x9d;
                case Key.RightAlt: return 0xb8;

                case Key.LWin: return 0xdb;
                case Key.RWin: return 0xdc;

                case Key.Insert: return 0xd2;
                case Key.Delete: return 0xd3;
                case Key.Home: return 0xc7;
                case Key.End: return 0xcf;
                case Key.Prior: return 0xc9;
                case Key.Next: return 0xd1;
                case Key.Up: return 0xc8;
                case Key.Down: return 0xd0;
                case Key.Left: return 0xcb;
                case Key.Right: return 0xcd;

                case Key.Divide: return 0xb5;
                case Key.Oem102: return 0x2b;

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

                case Key.Apps: return 0xdd;

                case Key.Pause: return 0xC5;
                case Key.Cancel: return 0xC6;
                case Key.Snapshot: return 0xB7;

                case Key.LaunchApplication1: return 0xEB;
                case Key.LaunchApplication2: return 0xA1;

                default:
                    {
                        return MapVirtualKey((uint)KeyInterop.VirtualKeyFromKey(key), MapType.MAPVK_VK_TO_VSC);
                    }
            }
        }

        public static bool CheckEmail(string email)
        {
            if (IsEmailInvalid(email))
                return false;

            // `atPos` is also the length of the local part, which is what `IsAtInvalid` checks
            // against 64.
            int atPos = email.IndexOf('@');
            if (IsAtInvalid(email, atPos))
                return false;

            // A second '@' anywhere after the first rejects the address.
            if (email.IndexOf('@', atPos + 1) != -1)
                return false;

            string itemPart = email.Substring(0, atPos);
            // Lowercasing lets the accepted sets list only lowercase letters. Letters outside a–z,
            // including non-ASCII ones, are still rejected.
            itemPart = itemPart.ToLower();
            const string ACCEPTED_REGULAR_ITEM_CHARS = "0123456789abcdefghijklmnopqrstuvwxyz!#$%&'*+-/=?^_`{|}~.";
            if (FindFirstNotOf(itemPart, ACCEPTED_REGULAR_ITEM_CHARS) != null)
                return false;

            // Each dot is visited in turn; a dot at the start or end, or directly followed by
            // another dot, rejects. For "a..b", `pointPos` is 1 and the next dot is found at 2, so
            // the check fails.
            int pointPos = itemPart.IndexOf('.');
            while (pointPos != -1)
            {
                if (pointPos == 0 || pointPos == itemPart.Length - 1)
                    return false;

                if (itemPart.IndexOf('.', pointPos + 1) == pointPos + 1)
                    return false;

                pointPos = itemPart.IndexOf('.', pointPos + 1);
            }

            string domainPart = email.Substring(atPos + 1);
            domainPart = domainPart.ToLower();
            const string ACCEPTED_DOMAIN_CHARS = "0123456789abcdefghijklmnopqrstuvwxyz-.";
            if (FindFirstNotOf(domainPart, ACCEPTED_DOMAIN_CHARS) != null)
                return false;

            // The domain must contain at least one dot; the loop below applies the same placement
            // rules as for the local part.
            pointPos = domainPart.IndexOf('.');
            if (pointPos == -1)
                return false;

            while (pointPos != -1)
            {
                if (pointPos == 0 || pointPos == domainPart.Length - 1)
                {
                    return false;
                }
                if (domainPart.IndexOf('.', pointPos + 1) == pointPos + 1)
                {
                    return false;
                }
                pointPos = domainPart.IndexOf('.', pointPos + 1);
            }
            return true;
        }

        /// <summary>
        /// The 64 limit applies to the local part only; the domain is bounded only by the 255 total
        /// from `IsEmailInvalid`.
        /// </summary>
        private static bool IsTooLongEmailPart(int partLength)
        {
            return partLength > 64; //max size of email part is 64 sym
        }

        private static bool IsAtInvalid(string email, int atPos)
        {
            // `atPos` 0 means an empty local part, and `atPos` at the last index means an empty
            // domain.
            return atPos == -1 || atPos == 0 || IsTooLongEmailPart(atPos) || atPos == email.Length - 1;
        }

        private static bool IsEmailInvalid(string email)
        {
            return email == null || email.Length == 0 || email.Length > 255; //email should be at most 255
        }

        /// <summary>
        /// Only the character set is checked, with '@' also allowed. There are no structure rules,
        /// so "@@" or "." pass.
        /// </summary>
        public static bool CheckSmtpUserName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            name = name.ToLower();
            const string ACCEPTED_CHARS = "0123456789abcdefghijklmnopqrstuvwxyz!#$%&'*+-/=?^_`{|}~.@";
            var firstNot = FindFirstNotOf(name, ACCEPTED_CHARS);
            if (firstNot != null)
                return false;
            return true;
        }

        /// <summary>
        /// Returns the index of the first character of `source` that is missing from `chars`, or
        /// null when every character is present or `source` is empty. An empty `chars` gives 0 for
        /// any non-empty source. For ("ab#", "ab") the result is 2. A null argument throws.
        /// </summary>
        public static int? FindFirstNotOf(/*in*/ string source, /*in*/ string chars)
        {
            if (source.Length == 0)
                return null;
            if (chars.Length == 0)
                return 0;
            for (int i = 0; i < source.Length; i++)
            {
                if (chars.IndexOf(source[i]) == -1)
                    return i;
            }
            return null;
        }
    }
}
