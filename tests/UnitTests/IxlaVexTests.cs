using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel;
using IxlaVex.ViewModel.Pages;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    /// <summary>
    /// The setup program's install, release notes and offers configuration; servers are
    /// HttpListeners on 127.0.0.1.
    /// </summary>
    public class IxlaVexTests
    {
        private static string NewTempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "IxlaVexTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void InstallCopiesTheProgramIntoTheChosenFolderAndRemovesAnEarlierOne()
        {
            string root = NewTempFolder();
            string source = Path.Combine(root, "Program");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "DTLite.exe"), "exe");
            File.WriteAllText(Path.Combine(source, "sub", "lang.lng"), "lng");
            string first = Path.Combine(root, "First"), second = Path.Combine(root, "Second");

            Installer installer = Installer.Instance;
            installer.SourceFolder = source;
            var progress = new List<int>();
            int uninstalls = 0;
            Installer.ProgressChanged onProgress = p => progress.Add(p);
            Action onUninstall = () => uninstalls++;
            installer.OnProgressChanged += onProgress;
            installer.OnStartUninstall += onUninstall;
            try
            {
                Assert.True(installer.Install("iso:1,zip:0", first));
                Assert.Equal(0, uninstalls);
                Assert.Equal("lng", File.ReadAllText(Path.Combine(first, "sub", "lang.lng")));
                Assert.Equal(first, RegistryHelper.GetString("", "Path", "", true));
                Assert.Equal(100, progress.Last());
                Assert.Equal(100, RegistryHelper.GetValue("Config", "InstallProgress", 0));

                Assert.True(installer.Install("iso:1,zip:0", second));
                Assert.Equal(1, uninstalls);
                Assert.False(Directory.Exists(first));
                Assert.True(File.Exists(Path.Combine(second, "DTLite.exe")));

                // No files to install: the install page goes back to Welcome.
                installer.SourceFolder = Path.Combine(root, "Missing");
                Assert.False(installer.Install("iso:1,zip:0", second));
            }
            finally
            {
                installer.OnProgressChanged -= onProgress;
                installer.OnStartUninstall -= onUninstall;
                Directory.Delete(root, true);
            }
        }

        [Theory]
        [InlineData("{\"success\":true,\"data\":{\"bugsfix\":[\"a\",\"b\"],\"whatsnew\":[\"c\"]}}", true, 2, 1)]
        [InlineData("{\"success\":true,\"data\":{\"bugsfix\":[\"a\"],\"whatsnew\":[]}}", true, 1, 0)]
        [InlineData("{\"success\":false,\"data\":{\"bugsfix\":[\"a\"],\"whatsnew\":[]}}", false, 0, 0)]
        [InlineData("{\"success\":true,\"data\":{\"whatsnew\":[\"c\"]}}", false, 0, 0)]
        [InlineData("not json", false, 0, 0)]
        public void ReleaseNotesPageShowsTheNotesServedOnLoopback(string json, bool shown, int bugFixes, int whatsNew)
        {
            using (var server = new LoopbackServer(json))
            {
                RegistryHelper.SetString("Installer", "ReleaseNotesUrl", server.Url + "notes");
                Assert.Equal(json, ConnectionChecker.GetNotes(true));
                Assert.StartsWith("/notes?lang=", server.Requests.Single());

                var page = new ReleaseNotesPageVM(InstallerWizard.Instance);
                Assert.Equal(shown, page.OnShowPage("Welcome"));
                Assert.Equal(bugFixes, page.BugFixesItems.Count);
                Assert.Equal(whatsNew, page.WhatsNewItems.Count);
            }
        }

        [Fact]
        public void NoNotesWhenTheServerIsDown()
        {
            int port;
            using (var server = new LoopbackServer("")) port = new Uri(server.Url).Port;
            RegistryHelper.SetString("Installer", "ReleaseNotesUrl", "http://127.0.0.1:" + port + "/notes");
            Assert.Equal("", ConnectionChecker.GetNotes(true));
        }

        [Fact]
        public void OffersConfigurationIsLoadedAndOfferParametersParsedAsOffersHelperDoes()
        {
            const string config = "{\"sessionId\":\"s1\",\"cookies\":\"c=1\",\"offers\":[" +
                "{\"id\":\"7\",\"offerId\":\"p7\",\"partnerAbbr\":\"Bright\",\"configAbbr\":\"brightVpnEmbedded\",\"url\":\"http://127.0.0.1/vpn.exe\"," +
                "\"parameters\":\"{\\\"fileName\\\":\\\"vpn.exe\\\",\\\"commandLine\\\":\\\"/silent\\\"}\"}]}";
            using (var server = new LoopbackServer(config))
            {
                RegistryHelper.SetString("Installer", "OffersConfigUrl", server.Url + "config");
                var loader = new ConfigLoader();
                loader.RequestConfig();
                loader.WaitConfigLoading();

                ConfigResponse info = loader.ConfigInfo;
                Assert.Equal("s1", info.SessionId);
                OfferInfo offer = info.Offers.Single();
                Assert.Equal("brightvpnembedded", offer.ConfigAbbr.ToLower());
                var par = (BrightVpnOfferParams)JsonSerializer.Deserialize(offer.Parameters, typeof(BrightVpnOfferParams));
                Assert.Equal("vpn.exe", par.fileName);
                Assert.Equal("/silent", par.commandLine);
                Assert.Null(par.url);
            }

            // Server gone: no configuration, so OffersHelper shows no offer.
            var failed = new ConfigLoader();
            failed.RequestConfig();
            failed.WaitConfigLoading();
            Assert.Null(failed.ConfigInfo);
        }

        [Fact]
        public void OfferEventsArePostedAsJson()
        {
            using (var server = new LoopbackServer(""))
            {
                RegistryHelper.SetString("Installer", "OffersAnalyticsUrl", server.Url + "event");
                ConfigLoader.SendWshAnalytics(new OfferAnalyticsData("s1", "7", "terminated", "c=1", reason: "offer_rejection"));

                string body = server.WaitForBody();
                Assert.Contains("\"event\":\"terminated\"", body);
                Assert.Contains("\"reason\":\"offer_rejection\"", body);
                Assert.Contains("\"sessionId\":\"s1\"", body);
                Assert.DoesNotContain("offerId", body);
            }
        }

        /// <summary>
        /// Answers every request with the given text and keeps the request paths and bodies.
        /// </summary>
        private sealed class LoopbackServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly SemaphoreSlim _received = new SemaphoreSlim(0);
            public readonly List<string> Requests = new List<string>();
            public readonly List<string> Bodies = new List<string>();

            public LoopbackServer(string response)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                Url = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Url);
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = _listener.GetContext();
                            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                            {
                                lock (Requests)
                                {
                                    Requests.Add(context.Request.RawUrl);
                                    Bodies.Add(reader.ReadToEnd());
                                }
                            }

                            byte[] bytes = Encoding.UTF8.GetBytes(response);
                            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            context.Response.Close();
                            _received.Release();
                        }
                    }
                    catch (Exception)
                    {
                        // Listener stopped.
                    }
                }) { IsBackground = true }.Start();
            }

            public string Url { get; }

            public string WaitForBody()
            {
                Assert.True(_received.Wait(10000));
                lock (Requests) return Bodies.Last();
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
