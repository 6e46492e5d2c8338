/*
 * Collects usage-reporting helpers: a client id kept in the registry, event and screen-view entry
 * points, and a per-instance flag read from the AllowAnonymousReport setting. The static event
 * methods pass through to SendMessageEventInner, and the forced variant sets forceSend.
 * SendScreenUsage throttles calls through a shared timestamp, builds a query-string fragment and
 * hands it to a new instance's SendMessage.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
	public class SenderGoogleAnalytics
	{
		private static readonly object lastScreenSendLock = new object();
		/// <summary>
		/// Time of the last accepted screen report, in milliseconds; it is read and written only
		/// under lastScreenSendLock.
		/// </summary>
		private static long lastScreenSend = 0;

		private bool m_bSendStat = false;

		public SenderGoogleAnalytics()
		{
			// A missing value defaults to 1, so reporting counts as allowed unless the setting is
			// stored as 0.
			m_bSendStat = Convert.ToBoolean(RegistryHelper.GetValue(string.Empty, "AllowAnonymousReport", 1));
		}

		[DllImport("urlmon.dll", CharSet = CharSet.Ansi, ExactSpelling = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int ObtainUserAgentString(int dwOption, StringBuilder userAgent, ref int length);

		private static void InitUserAgent()
		{
		}

		public static string GetUniqueIdOfClient()
		{
			string _clientId = RegistryHelper.GetString(string.Empty, "InstallKey", string.Empty, false);
			// An empty string means no id is stored yet; a new GUID is written back, so later
			// calls return the same id.
			if (_clientId == string.Empty)
			{
				_clientId = Guid.NewGuid().ToString(); // generate
				RegistryHelper.SetString(string.Empty, "InstallKey", _clientId, false);
			}

			return _clientId;
		}

		public static void SendMessageEventAsImageType(string imagePath)
		{
			if (imagePath != null)
			{
				// For "D:\img\Disk.ISO", ext is ".ISO", which is reported as ".iso".
				var ext = Path.GetExtension(imagePath);
				SenderGoogleAnalytics.SendMessageEvent("Application", "ImageType", ext.ToLowerInvariant());
			}
		}

		public static void ForceSendMessageEvent(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
		{
			SendMessageEventInner(str_category, str_action, str_label, event_value, true);
		}

		public static void SendMessageEvent(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0)
		{
			SendMessageEventInner(str_category, str_action, str_label, event_value);
		}

		private static void SendMessageEventInner(string str_category = "", string str_action = "", string str_label = "", uint event_value = 0, bool forceSend = false)
		{
		}


		public static void SendScreenUsage(string screenName)
		{
			lock (lastScreenSendLock)
			{
				// Calls at 1000 ms and 1300 ms: the second is dropped (300 < 500) and the
				// timestamp is not updated, so a call at 1500 ms passes.
				var curTimeLockMs = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
				if (curTimeLockMs - lastScreenSend < 500) // ms
					return;

				lastScreenSend = curTimeLockMs;
			}

			string str_params = string.Format("&av={0}.{1}", Global.major_version, Global.minor_version);

			//&t=screenview						// Тип запроса Screenview
			//&cd=Имя_экрана					// Screen Name	
			str_params += "&t=screenview";
			// screenName is appended as given.
			str_params += "&cd=" + screenName;

			var sg = new SenderGoogleAnalytics();
			sg.SendMessage(str_params, false);
		}


		private void SendMessage(string str_params, bool forceSend)
		{
		}
	}
}
