using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JalraLia.NET.Common.Utils.Network;
using Xunit;

namespace UnitTests
{
    /// <summary>
    /// NetworkHelper is only ever pointed at 127.0.0.1 here. It reads a device's hardware address
    /// from Windows' arp; an arp script put on the PATH here answers in that form.
    /// </summary>
    public class NetworkHelperTests : ILanDeviceFoundHandler
    {
        private readonly List<string> _found = new List<string>();

        public void OnLanDeviceFound(string ip, string hostName, string macAddress)
        {
            lock (_found)
                _found.Add(ip + " " + macAddress);
        }

        [Fact]
        public void AnAddressThatIsNoIpHasNoHardwareAddress()
        {
            Assert.Equal("OWN Machine", new NetworkHelper(null).GetMacAddress("no address"));
        }

        [Fact]
        public void PingsOfTheLoopbackReportItAndFinishTheRefresh()
        {
            string folder = Path.Combine(Path.GetTempPath(), "NetworkHelperTests");
            Directory.CreateDirectory(folder);
            string arp = Path.Combine(folder, "arp");
            File.WriteAllText(arp, "#!/bin/sh\necho 'Interface: 127.0.0.1 --- 0x1'\necho '  127.0.0.1  aa-bb-cc-dd-ee-ff  static'\n");
            Process.Start("chmod", "+x " + arp).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));

            var helper = new NetworkHelper(this);
            var finished = new ManualResetEventSlim();
            helper.OnRefreshFinished += () => finished.Set();

            for (int i = 0; i < 100; i++)
                helper.Ping("127.0.0.1", 1000);

            // Each device is reported after its reply has left the list.
            Assert.True(SpinWait.SpinUntil(() => { lock (_found) return _found.Count == 100; }, 10000));
            Assert.Equal("127.0.0.1 aa-bb-cc-dd-ee-ff", _found[0]);
            Assert.True(finished.IsSet);
            // Every reply has come, so the list is empty and the next reply finishes again.
            finished.Reset();
            helper.Ping("127.0.0.1", 1000);
            Assert.True(finished.Wait(10000));
        }
    }
}
