using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Collections.Generic;

namespace JalraLia.NET.Common.Utils.Network
{
    /// <summary>
    /// This class is used for searching targeted ipv4 addresses
    /// </summary>
    public class NetworkHelper
    {
        /// <summary>
        /// Handler for found devices
        /// </summary>
        private ILanDeviceFoundHandler _handler;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="handler">
        /// Handler for found devices
        /// </param>
        public NetworkHelper(ILanDeviceFoundHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// delegate for event if scanning process starts
        /// </summary>
        public delegate void EventHandler();

        /// <summary>
        /// event if scanning process starts
        /// </summary>
        public event EventHandler OnRefreshStarted;

        /// <summary>
        /// event if scanning process has finished
        /// </summary>
        public event EventHandler OnRefreshFinished;

        /// <summary>
        /// list of Pings
        /// </summary>
        List<Ping> _pings = new List<Ping>();

        /// <summary>
        /// Start the process of refreshing the displayed software servers
        /// </summary>
        public void PingAll()
        {
            // Raised on the calling thread before the scan thread starts.
            OnRefreshStarted?.Invoke();

            // The scan runs on its own thread so the caller doesn't block. A gateway that is no
            // IPv4 address is skipped; any other exception ends the remaining scan silently.
            Thread refresher = new Thread(() =>
            {
                int sent = 0;
                try
                {
                    // Fetch Gateway Address from local host
                    foreach (string gateway in NetworkGateway())
                    {
                        //send a ping to every address in the gateway's subnet
                        string[] array = gateway.Split('.');
                        if (array.Length != 4)
                            continue;
                        for (int i = 2; i < 255; i++)
                        {
                            string host = array[0] + "." + array[1] + "." + array[2] + "." + i;
                            Ping(host, 1000);
                            sent++;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // With no ping sent no reply finishes the refresh, so it is finished here.
                if (sent == 0)
                    ThreadHelper.ExecuteInMainDispatcher(() => OnRefreshFinished?.Invoke(), true);
            });
            refresher.Start();
        }

        /// <summary>
        /// lists System Gateway Addresses
        /// </summary>
        /// <returns>Returns list of Ip addresses as List of string</returns>
        private List<string> NetworkGateway()
        {
            List<string> ip_list = new List<string>();

            // Only interfaces that are up contribute. A gateway shared by several interfaces is
            // listed, and so scanned, once per interface.
            foreach (NetworkInterface f in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (f.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (GatewayIPAddressInformation d in f.GetIPProperties().GatewayAddresses)
                    {
                        ip_list.Add(d.Address.ToString());
                    }
                }
            }
            return ip_list;
        }

        /// <summary>
        /// Ping a certain addresse
        /// </summary>
        /// <param name="host">addresse to be ping-ed</param>
        /// <param name="timeout">time of timeout</param>
        public void Ping(string host, int timeout)
        {
            try
            {
                Ping pingSender = new Ping();
                pingSender.PingCompleted += new PingCompletedEventHandler(PingCompleted);
                // The list keeps each Ping referenced until PingCompleted removes it; it is added
                // before sending, as the reply may come before SendAsync returns.
                lock (_pings)
                    _pings.Add(pingSender); //so the objekt won't get deleted by the garbage collector
                // The host string is passed as user state so PingCompleted knows which address
                // replied.
                pingSender.SendAsync(host, timeout, host);
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Called if ping is succesfull
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">reply of ping</param>
        private void PingCompleted(object sender, PingCompletedEventArgs e)
        {
            // Removal and the finished event run on the main dispatcher. OnRefreshFinished fires
            // whenever the list drops to empty.
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                lock (_pings)
                {
                    _pings.Remove((Ping)sender);
                    ((Ping)sender).Dispose();
                    if (_pings.Count == 0)
                    {
                        OnRefreshFinished?.Invoke();
                    }
                }
            }, true);

            string ip = (string)e.UserState;

            // Only successful replies go on to name and hardware-address lookups.
            if (e.Reply != null && e.Reply.Status == IPStatus.Success)
            {
                // Do on Thread becaus of MacAddresse-Fetch
                new Thread(() =>
                {
                    string hostname = GetHostName(ip);
                    string macaddres = GetMacAddress(ip);

                    ThreadHelper.ExecuteInMainDispatcher(() =>
                    {
                        // if no hostname and TTL is higher than 128 the reply likes to be from a android app
                        if (!String.IsNullOrEmpty(hostname) && macaddres != "OWN Machine" && e.Reply.Options.Ttl == 128)
                        {
                            _handler.OnLanDeviceFound(ip, hostname, macaddres);
                        }
                    }, true);
                }).Start();
            }
        }

        /// <summary>
        /// Gets the Hostneame by an LookUps
        /// </summary>
        /// <param name="ipAddress">Addresse to be LookUpt</param>
        /// <returns>Returns HostName</returns>
        public string GetHostName(string ipAddress)
        {
            try
            {
                // This is a reverse lookup. When there is no name it throws SocketException and
                // null is returned.
                IPHostEntry entry = Dns.GetHostEntry(ipAddress);
                if (entry != null)
                {
                    return entry.HostName;
                }
            }
            catch (SocketException)
            {
                // This happens if there is no hostname, which is the default
            }

            return null;
        }

        /// <summary>
        /// Get Mac Addresse and concerting into correct format
        /// </summary>
        /// <param name="ipAddress">Addresse to be looked up</param>
        /// <returns>Returns Mac Addresse</returns>
        public string GetMacAddress(string ipAddress)
        {
            string macAddress = string.Empty;
            IPAddress parsedAddress;
            // An unparsable address returns the same "OWN Machine" value as a failed arp lookup,
            // so callers can't tell the two apart.
            if (!IPAddress.TryParse(ipAddress, out parsedAddress))
            {
                return "OWN Machine";
            }
            using Process pProcess = new Process();

            // Use the Windows arp command to get it, ugly hack
            pProcess.StartInfo.FileName = "arp";
            // The parsed address is re-rendered, so only a well-formed IP reaches the arp command
            // line.
            pProcess.StartInfo.Arguments = "-a " + parsedAddress.ToString();
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.Start();
            string strOutput = pProcess.StandardOutput.ReadToEnd();
            pProcess.WaitForExit();
            // In Windows arp output the interface header "Interface: x --- 0xb" yields pieces 0–2.
            // The hardware address "aa-bb-cc-dd-ee-ff" then spans piece 3 (ending "aa") through
            // piece 8 (starting "ff").
            string[] substrings = strOutput.Split('-');

            //Reformat the string if the ping was successful, otherwise a defautl value of "OWN Machine" is being returned
            if (substrings.Length >= 9 && substrings[8].Length >= 2)
            {
                // This takes the last two characters of piece 3 and the first two of piece 8,
                // rebuilding "aa-bb-cc-dd-ee-ff".
                return substrings[3].Substring(Math.Max(0, substrings[3].Length - 2))
                        + "-" + substrings[4] + "-" + substrings[5] + "-" + substrings[6] + "-" + substrings[7] + "-"
                        + substrings[8].Substring(0, 2);
            }
            else
            {
                return "OWN Machine";
            }
        }
    }
}
