using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
        /// <summary>
        /// A fresh GUID-named folder per call, so repeated or parallel runs never share files.
        /// </summary>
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

            // Installer is a singleton, so the handlers added here are removed in finally to keep
            // them out of other tests.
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
                // The install path is kept as the global Path value, since the last argument
                // selects the global store.
                Assert.Equal(first, RegistryHelper.GetString("", "Path", "", true));
                Assert.Equal(100, progress.Last());
                Assert.Equal(100, RegistryHelper.GetValue("Config", "InstallProgress", 0));

                // Installing into a second folder raises OnStartUninstall once and removes the
                // first folder entirely.
                Assert.True(installer.Install("iso:1,zip:0", second));
                Assert.Equal(1, uninstalls);
                Assert.False(Directory.Exists(first));
                Assert.True(File.Exists(Path.Combine(second, "DTLite.exe")));

                // No files to install: the install page goes back to Welcome.
                installer.SourceFolder = Path.Combine(root, "Missing");
                // A source folder that doesn't exist makes Install return false.
                Assert.False(installer.Install("iso:1,zip:0", second));
            }
            finally
            {
                installer.OnProgressChanged -= onProgress;
                installer.OnStartUninstall -= onUninstall;
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// The notes are shown only when success is true and the data carries both lists; text that
        /// isn't JSON shows nothing.
        /// </summary>
        [Theory]
        [InlineData("{\"success\":true,\"data\":{\"bugsfix\":[\"a\",\"b\"],\"whatsnew\":[\"c\"]}}", true, 2, 1)]
        [InlineData("{\"success\":false,\"data\":{\"bugsfix\":[\"a\"],\"whatsnew\":[]}}", false, 0, 0)]
        [InlineData("{\"success\":true,\"data\":{\"whatsnew\":[\"c\"]}}", false, 0, 0)]
        [InlineData("not json", false, 0, 0)]
        public async Task ReleaseNotesPageShowsTheNotesServedOnLoopback(string json, bool shown, int bugFixes, int whatsNew)
        {
            using (var server = new LoopbackServer())
            {
                // The notes URL is read from the registry, so pointing it at the loopback server
                // keeps the test off the network.
                RegistryHelper.SetString("Installer", "ReleaseNotesUrl", server.Url + "notes");
                Task<LoopbackServer.Received> request = server.AnswerOnce(200, json);
                Assert.Equal(json, ConnectionChecker.GetNotes(true));
                // The request always carries a lang query parameter.
                Assert.StartsWith("/notes?lang=", (await request).Path);

                var page = new ReleaseNotesPageVM(InstallerWizard.Instance);
                Assert.Equal(shown, page.OnShowPage("Welcome"));
                Assert.Equal(bugFixes, page.BugFixesItems.Count);
                Assert.Equal(whatsNew, page.WhatsNewItems.Count);
            }
        }

        [Fact]
        public void OffersConfigurationIsLoadedFromItsServer()
        {
            // The parameters field is a JSON string nested inside JSON, and the loader keeps it as
            // raw text.
            const string config = "{\"sessionId\":\"s1\",\"offers\":[{\"id\":\"7\",\"configAbbr\":\"brightVpnEmbedded\"," +
                "\"parameters\":\"{\\\"fileName\\\":\\\"vpn.exe\\\"}\"}]}";
            using (var server = new LoopbackServer())
            {
                RegistryHelper.SetString("Installer", "OffersConfigUrl", server.Url + "config");
                // Not awaited, because the loader sends its request in the background and
                // WaitConfigLoading blocks until it ends.
                server.AnswerOnce(200, config);
                var loader = new ConfigLoader();
                loader.RequestConfig();
                loader.WaitConfigLoading();

                Assert.Equal("s1", loader.ConfigInfo.SessionId);
                OfferInfo offer = loader.ConfigInfo.Offers.Single();
                Assert.Equal("brightVpnEmbedded", offer.ConfigAbbr);
                Assert.Equal("{\"fileName\":\"vpn.exe\"}", offer.Parameters);
            }

            // Server gone: no configuration, so OffersHelper shows no offer.
            RegistryHelper.SetString("Installer", "OffersConfigUrl", LoopbackServer.ClosedUrl() + "config");
            var failed = new ConfigLoader();
            failed.RequestConfig();
            failed.WaitConfigLoading();
            Assert.Null(failed.ConfigInfo);
        }
    }
}
