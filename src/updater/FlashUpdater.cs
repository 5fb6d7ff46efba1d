/*
 * Decides at startup whether to download the Flash movie into plugins, and reports the outcome
 * through FlashLoadEvent. CheckVersion compares the server's version XML with the local copy and
 * checks that the movie file exists. When either check fails it starts an async download through
 * LoadFlashSwf, whose WebClient callbacks report progress and, at the end, save the server XML as
 * the new local version. Every path that finishes normally raises LOAD_COMPLETE once, which
 * MainWindow takes as the signal to open its page. The file paths are fixed from the current
 * directory when the type initialises.
 */
namespace Ixlarel.updater
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Xml;

    internal class FlashUpdater
    {
        public static string localUrl = (Environment.CurrentDirectory + @"\plugins\board-version.xml");
        public static string localSwfUrl = (Environment.CurrentDirectory + @"\plugins\IxlarelLoginClass.swf");
        /// <summary>
        /// Public and writable, so the tests point it at a local server.
        /// </summary>
        public static string serverUrl = "https://updates.example/update/board/board-version.xml";

        public event FlashLoadEventHandler FlashLoadEvent;
        /// <summary>
        /// Set true just before each LOAD_COMPLETE.
        /// </summary>
        public bool IsUpdated;
        /// <summary>
        /// Holds the server XML only when the local version file must be replaced;
        /// OnDownLoadComplete saves it after a successful download.
        /// </summary>
        private XmlDocument newVersion;

        public void CheckVersion()
        {
            bool hasSwf = false;
            // Exact, case-sensitive name match; a missing plugins folder makes GetFiles throw.
            foreach (string file in Directory.GetFiles(Environment.CurrentDirectory + @"\plugins\"))
            {
                string fileName = Path.GetFileName(file);
                if (fileName == @"IxlarelLoginClass.swf")
                {
                    hasSwf = true;
                    break;
                }
            }
            XmlDocument serverDocument = new XmlDocument();
            // With no resolver, any external DTD or entity referenced in the XML is not fetched.
            serverDocument.XmlResolver = null;
            try
            {
                serverDocument.Load(serverUrl);
            }
            catch (Exception)
            {
                // If the server is unreachable or its XML is invalid, the program opens with
                // whatever is local and downloads nothing.
                this.IsUpdated = true;
                this.FlashLoadEvent(this, new FlashLoadArgs("LOAD_COMPLETE"));
                return;
            }
            XmlDocument localDocument = new XmlDocument();
            localDocument.XmlResolver = null;
            try
            {
                localDocument.Load(localUrl);
            }
            catch (Exception)
            {
                // A missing or unreadable local version file counts as a first run; keeping the
                // server XML means it gets saved once the movie arrives.
                this.newVersion = serverDocument;
                string url = serverDocument.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string tip = serverDocument.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(url, tip);
                return;
            }
            // Both files need a version root holding versionNum, or this throws. Any difference
            // triggers a download, even a server version lower than the local one. 1.0 and 1.0.0
            // also count as different, since one has no build part.
            Version localVersion = Version.Parse(localDocument.SelectSingleNode("version").SelectSingleNode("versionNum").InnerText);
            Version serverVersion = Version.Parse(serverDocument.SelectSingleNode("version").SelectSingleNode("versionNum").InnerText);
            if (localVersion != serverVersion)
            {
                this.newVersion = serverDocument;
                string url = serverDocument.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string tip = serverDocument.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(url, tip);
            }
            else if (!hasSwf)
            {
                // Versions match but the movie is missing, so it downloads again without rewriting
                // the version file, which already matches.
                string url = serverDocument.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string tip = serverDocument.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(url, tip);
            }
            else
            {
                this.IsUpdated = true;
                this.FlashLoadEvent(this, new FlashLoadArgs("LOAD_COMPLETE"));
            }
        }

        /// <summary>
        /// Raises LOADING_INIT synchronously, then returns while WebClient downloads straight over
        /// localSwfUrl. WebClient raises its events through the SynchronizationContext current at
        /// this call, which is the dispatcher under WPF.
        /// </summary>
        private void LoadFlashSwf(string url, string tip)
        {
            this.FlashLoadEvent(this, new FlashLoadArgs("LOADING_INIT"));
            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.OnDownLoadProgress);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.OnDownLoadComplete);
                client.DownloadFileAsync(new Uri(url), localSwfUrl);
            }
        }

        private void OnDownLoadComplete(object sender, AsyncCompletedEventArgs e)
        {
            // On failure or cancellation, the target file is deleted and the old version file
            // kept, so the versions still differ and the next start downloads again.
            if (e.Error != null || e.Cancelled)
            {
                File.Delete(localSwfUrl);
            }
            else if (this.newVersion != null)
            {
                this.newVersion.Save(localUrl);
            }
            this.IsUpdated = true;
            this.FlashLoadEvent(this, new FlashLoadArgs("LOAD_COMPLETE"));
        }

        private void OnDownLoadProgress(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100.
            this.FlashLoadEvent(this, new FlashLoadArgs("LOADING_PROGRESS", e.ProgressPercentage));
        }

        public delegate void FlashLoadEventHandler(object sender, FlashLoadArgs e);
    }

    /// <summary>
    /// The constants hold the arg strings FlashUpdater raises and MainWindow matches; progress is
    /// set only for LOADING_PROGRESS and stays 0 otherwise.
    /// </summary>
    internal class FlashLoadArgs : EventArgs
    {
        public string arg;
        public const string LOAD_COMPLETE = "LOAD_COMPLETE";
        public const string LOAD_INIT = "LOADING_INIT";
        public const string LOAD_PROGRESS = "LOADING_PROGRESS";
        public int progress;

        public FlashLoadArgs(string arg)
        {
            this.arg = arg;
        }

        public FlashLoadArgs(string arg, int progress)
        {
            this.arg = arg;
            this.progress = progress;
        }
    }
}
