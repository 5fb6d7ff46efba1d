/*
 * xUnit tests that run FlashUpdater.CheckVersion end to end against a local UpdateServer, then
 * check the files it leaves in plugins and the events it raises. The static constructor fixes one
 * temporary root as the process's current directory. Each test instance clears plugins and starts
 * a fresh server that offers a random movie and a 1.0.0 version XML. The CheckVersion helper
 * subscribes as MainWindow does, makes the download callbacks run one at a time, and blocks until
 * LOAD_COMPLETE, so assertions run only after the updater has finished.
 */
namespace Ixlarel.Tests
{
    using Ixlarel.Stubs;
    using Ixlarel.updater;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using Xunit;

    public class FlashUpdaterTests : IDisposable
    {
        private static readonly string Plugins;
        private static readonly string LocalMovie;
        private static readonly string LocalVersionFile;
        /// <summary>
        /// Per-test folder the server serves from; Dispose deletes it.
        /// </summary>
        private readonly string served = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly UpdateServer server;
        /// <summary>
        /// Every raised event, in order, so tests can assert the sequence.
        /// </summary>
        private readonly List<FlashLoadArgs> events = new List<FlashLoadArgs>();
        private readonly ManualResetEvent complete = new ManualResetEvent(false);
        /// <summary>
        /// Filled with random bytes, so a matching local file can only have come from the download.
        /// </summary>
        private readonly byte[] movie = new byte[300000];

        // FlashUpdater reads plugins\ under the current directory, and computes localUrl from it once.
        static FlashUpdaterTests()
        {
            string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Plugins = Directory.CreateDirectory(Path.Combine(root, "plugins")).FullName;
            LocalMovie = Path.Combine(Plugins, "IxlarelLoginClass.swf");
            LocalVersionFile = Path.Combine(Plugins, "board-version.xml");
            // The current directory is process-wide and set once, so all tests share one plugins
            // folder. xUnit runs the tests of one class one at a time, which keeps them from
            // clashing.
            Environment.CurrentDirectory = root;
        }

        public FlashUpdaterTests()
        {
            // Each test starts with an empty plugins folder, that is a first run, unless it writes
            // files itself.
            foreach (string file in Directory.GetFiles(Plugins))
            {
                File.Delete(file);
            }
            this.server = new UpdateServer(this.served);
            new Random().NextBytes(this.movie);
            File.WriteAllBytes(Path.Combine(this.served, "board.swf"), this.movie);
            // The served version is always 1.0.0 and points at this server's movie.
            File.WriteAllText(Path.Combine(this.served, "board-version.xml"), VersionXml("1.0.0", this.server.Url + "board.swf"));
        }

        public void Dispose()
        {
            this.server.Dispose();
            Directory.Delete(this.served, true);
        }

        [Fact]
        public void FirstRunSavesTheVersionAndDownloadsTheMovie()
        {
            FlashUpdater updater = this.CheckVersion();

            Assert.Equal("1.0.0", LocalVersion());
            Assert.Equal(this.movie, File.ReadAllBytes(LocalMovie));
            Assert.True(updater.IsUpdated);
            Assert.Equal("LOADING_INIT", this.events[0].arg);
            Assert.Equal("LOAD_COMPLETE", this.events[this.events.Count - 1].arg);
            // The events between the first and the last must all be progress reports, ending at
            // 100.
            List<FlashLoadArgs> progress = this.events.GetRange(1, this.events.Count - 2);
            Assert.NotEmpty(progress);
            Assert.All(progress, e => Assert.Equal("LOADING_PROGRESS", e.arg));
            Assert.Equal(100, progress[progress.Count - 1].progress);
        }

        [Fact]
        public void SameVersionWithTheMovieLoadsNothing()
        {
            // The local versionUrl is never read; only the server's is used.
            File.WriteAllText(LocalVersionFile, VersionXml("1.0.0", "unused"));
            File.WriteAllText(LocalMovie, "old");

            FlashUpdater updater = this.CheckVersion();

            Assert.Equal(new[] { "LOAD_COMPLETE" }, this.events.ConvertAll(e => e.arg));
            Assert.True(updater.IsUpdated);
            Assert.Equal("old", File.ReadAllText(LocalMovie));
        }

        /// <summary>
        /// Covers both download triggers: an older local version with the movie present, and a
        /// matching version with the movie missing. In the second case the version file is not
        /// rewritten, but it already says 1.0.0.
        /// </summary>
        [Theory]
        [InlineData("0.9.0", true)]
        [InlineData("1.0.0", false)]
        public void AnotherVersionOrAMissingMovieIsDownloaded(string localVersion, bool moviePresent)
        {
            File.WriteAllText(LocalVersionFile, VersionXml(localVersion, "unused"));
            if (moviePresent)
            {
                File.WriteAllText(LocalMovie, "old");
            }

            this.CheckVersion();

            Assert.Equal("1.0.0", LocalVersion());
            Assert.Equal(this.movie, File.ReadAllBytes(LocalMovie));
            Assert.Equal("LOADING_INIT", this.events[0].arg);
        }

        [Fact]
        public void FailedDownloadKeepsTheOldVersionSoTheNextStartTriesAgain()
        {
            File.WriteAllText(LocalVersionFile, VersionXml("0.9.0", "unused"));
            File.WriteAllText(LocalMovie, "old");
            // With the movie removed, the server answers 404 and the download fails.
            File.Delete(Path.Combine(this.served, "board.swf"));

            this.CheckVersion();

            Assert.Equal("LOAD_COMPLETE", this.events[this.events.Count - 1].arg);
            Assert.Equal("0.9.0", LocalVersion());
            // The old movie is gone too, because the download targets the same path and the
            // failure handler deletes it.
            Assert.False(File.Exists(LocalMovie));
        }

        [Fact]
        public void ServerNotAnsweringOpensTheProgramAtOnce()
        {
            // Closing the listener makes loading the server XML fail.
            this.server.Dispose();

            FlashUpdater updater = this.CheckVersion();

            Assert.Equal(new[] { "LOAD_COMPLETE" }, this.events.ConvertAll(e => e.arg));
            Assert.True(updater.IsUpdated);
            // Nothing is written or downloaded.
            Assert.Empty(Directory.GetFiles(Plugins));
        }

        // As MainWindow does: handle FlashLoadEvent, call CheckVersion, and go on at LOAD_COMPLETE.
        // The download's events come in order, as on MainWindow's dispatcher.
        private FlashUpdater CheckVersion()
        {
            // serverUrl is static, so every call resets it to this test's server and port.
            FlashUpdater.serverUrl = this.server.Url + "board-version.xml";
            FlashUpdater updater = new FlashUpdater();
            updater.FlashLoadEvent += (sender, e) =>
            {
                this.events.Add(e);
                if (e.arg == "LOAD_COMPLETE")
                {
                    this.complete.Set();
                }
            };
            // WebClient captures the current context when the download starts. The default context
            // would post callbacks to the thread pool, where progress and completion could
            // interleave.
            SynchronizationContext.SetSynchronizationContext(new InOrderContext());
            updater.CheckVersion();
            // Fails the test if LOAD_COMPLETE has not arrived within 30 seconds.
            Assert.True(this.complete.WaitOne(30000), "no LOAD_COMPLETE");
            return updater;
        }

        private static string LocalVersion()
        {
            XmlDocument document = new XmlDocument();
            document.Load(LocalVersionFile);
            return document.SelectSingleNode("version/versionNum").InnerText;
        }

        /// <summary>
        /// Same shape FlashUpdater reads. Values are inserted unescaped, so they must be plain text
        /// without &lt; or &amp;.
        /// </summary>
        private static string VersionXml(string versionNum, string versionUrl)
        {
            return "<version><versionNum>" + versionNum + "</versionNum><versionUrl>" + versionUrl
                + "</versionUrl><updataTip>tip</updataTip></version>";
        }

        private class InOrderContext : SynchronizationContext
        {
            /// <summary>
            /// Runs each callback at once on the posting thread, one at a time under the lock, so
            /// no two event handlers overlap.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this)
                {
                    d(state);
                }
            }
        }
    }
}
