using System;
using System.IO;
using JalraLia.NET.Common.Logging;
using Xunit;

namespace UnitTests
{
    /// <summary>Runs LogmanListener against the logman stand-in (stubs/logman), copied beside the tests.</summary>
    public class LogmanListenerTests
    {
        /// <summary>
        /// Puts the test output folder first on PATH once per process, so the logman copied there
        /// is found before any other.
        /// </summary>
        static LogmanListenerTests()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.Contains(here))
                Environment.SetEnvironmentVariable("PATH", here + Path.PathSeparator + path);
        }

        [Fact]
        public void StartsQueriesAndStopsASession()
        {
            string folder = Path.Combine(Path.GetTempPath(), "LogmanListenerTests");
            Directory.CreateDirectory(folder);
            // A random session name and provider GUID in braces keep runs from colliding with each
            // other or with live sessions.
            var listener = new LogmanListener("UnitTests " + Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("B"),
                false, folder);

            Assert.False(listener.GetIsLogging());
            Assert.Equal(0, listener.Start());
            Assert.True(listener.GetIsLogging());
            Assert.True(File.Exists(listener.TraceFilePath));
            Assert.Equal(0, listener.Stop());
            Assert.False(listener.GetIsLogging());
        }

        [Fact]
        public void StartWithoutAFolderFails()
        {
            var listener = new LogmanListener("UnitTests " + Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("B"));
            // Without a folder, Start returns -1 and no session is left running.
            Assert.Equal(-1, listener.Start());
            Assert.False(listener.GetIsLogging());
        }
    }
}
