using JalraLia.NET.Common.Utils;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DotNetCommon.Utils
{
    public class SenderGoogleAnalytics
    {
        private bool m_bSendStat;

        [DllImport("urlmon.dll", ExactSpelling = true, CharSet = CharSet.Ansi, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private static extern int ObtainUserAgentString(
             int dwOption,
             StringBuilder userAgent,
             ref int length);

        public SenderGoogleAnalytics()
        {
            // The opt-out flag is read per instance, and every report creates a new instance, so a
            // changed setting applies to the next report.
            m_bSendStat = Convert.ToBoolean(RegistryHelper.GetValue("", "AllowAnonymousReport", 1));
        }

        private static void InitUserAgent()
        {
        }       

        public static string GetUniqueIdOfClient()
        {
            string key = RegistryHelper.GetString("", "InstallKey", "");
            // The first call with no stored id creates a GUID and stores it, so later calls return
            // the same id.
            if (key == "")
            {
                key = Guid.NewGuid().ToString();
                RegistryHelper.SetString("", "InstallKey", key);
            }
            return key;
        }

        public static void SendMessageEventAsImageType(string imagePath)
        {
            if (imagePath != null)
            {
                // The extension keeps its leading dot, e.g. "b.PNG" gives ".png". A path without
                // an extension gives an empty label, which is then left out.
                string imageType = Path.GetExtension(imagePath);
                SendMessageEvent("Application", "ImageType", imageType.ToLowerInvariant());
            }
        }

        public static void ForceSendMessageEvent(
            string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
        {
            SendMessageEventInner(
                str_category, str_action, str_label, event_value, true);
        }

        public static void SendMessageEvent(
            string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
        {
            SendMessageEventInner(
               str_category, str_action, str_label, event_value, false);
        }

        private static void SendMessageEventInner(
            string str_category = "", string str_action = "", string str_label = "", uint event_value = 0, bool forceSend = false)
        {
            // Only major.minor is sent. Empty category, action or label and a zero value are
            // omitted from the parameters.
            string str_params = string.Format("&av={0}.{1}", JalraLiaBV.ProductInfo.MajorVersion, JalraLiaBV.ProductInfo.MinorVersion);
            str_params += "&t=event";
            // Event category
            if (!String.IsNullOrEmpty(str_category))
                str_params += "&ec=" + str_category;
            // Event action
            if (!String.IsNullOrEmpty(str_action))
                str_params += "&ea=" + str_action;
            // Event label
            if (!String.IsNullOrEmpty(str_label))
                str_params += "&el=" + str_label;
            // Event value
            if (event_value > 0)
                str_params += "&ev=" + Convert.ToString(event_value);


            SenderGoogleAnalytics sender = new SenderGoogleAnalytics();
            sender.SendMessage(str_params, forceSend);
        }

        private static readonly object lastScreenSendLock = new object();
        private static long lastScreenSend = 0;
        public static void SendScreenUsage(string screenName)
        {
            lock (lastScreenSendLock)
            {
                // Ticks are 100 ns, so dividing by 10000 gives milliseconds. A screen reported
                // within 500 ms of the previous one is dropped, e.g. at 1000 ms and then 1400 ms
                // only the first is sent.
                var currentTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
                if (currentTime - lastScreenSend < 500)
                {
                    //Ignore cases when several screens are opened at the same time (e.g., opening notification center opens UUC)
                    return;
                }
                lastScreenSend = currentTime;
            }

            // Only the timestamp check is under the lock; building and sending the report happen
            // outside it.
            string str_params = string.Format("&av={0}.{1}", JalraLiaBV.ProductInfo.MajorVersion, JalraLiaBV.ProductInfo.MinorVersion);
            // Hit type
            str_params += "&t=screenview";
            // Screen Name
            str_params += "&cd=" + screenName;

            SenderGoogleAnalytics sender = new SenderGoogleAnalytics();
            sender.SendMessage(str_params, false);
        }

        private void SendMessage(string str_params, bool forceSend)
        {
            if (!m_bSendStat)
                return;
        }
    }
}
