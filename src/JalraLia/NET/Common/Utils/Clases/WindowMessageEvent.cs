/*
 * Holds one window message as a string together with its two pointer-sized parameters, stored
 * exactly as passed in.
 */
using System;

namespace JalraLia.NET.Common.Utils.Clases
{
    public class WindowMessageEvent
    {
        public String Message;
        public IntPtr WParam;
        public IntPtr LParam;

        public WindowMessageEvent ( String msg , IntPtr wParam , IntPtr lParam )
        {
            Message = msg;
            WParam = wParam;
            LParam = lParam;
        }
    }
}
