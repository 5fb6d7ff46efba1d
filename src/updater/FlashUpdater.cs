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
        public static string sevUrl = "https://updates.example/update/board/board-version.xml";

        public event FlashLoadEventHandler FlashLoadEvent;
        public bool IsUpdated;
        private XmlDocument newVersion;

        public void CheckVersion()
        {
            bool flag = false;
            foreach (string str2 in Directory.GetFiles(Environment.CurrentDirectory + @"\plugins\"))
            {
                string fileName = Path.GetFileName(str2);
                if (fileName == @"IxlarelLoginClass.swf")
                {
                    flag = true;
                    break;
                }
            }
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.Load(sevUrl);
            }
            catch (Exception exception)
            {
                this.IsUpdated = true;
                this.FlashLoadEvent(this, new FlashLoadArgs("LOAD_COMPLETE"));
                return;
            }
            XmlDocument document2 = new XmlDocument();
            document2.XmlResolver = null;
            try
            {
                document2.Load(localUrl);
            }
            catch (Exception exception2)
            {
                this.newVersion = document;
                string innerText = document.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string str4 = document.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(innerText, str4);
                return;
            }
            Version version = Version.Parse(document2.SelectSingleNode("version").SelectSingleNode("versionNum").InnerText);
            Version version2 = Version.Parse(document.SelectSingleNode("version").SelectSingleNode("versionNum").InnerText);
            if (version != version2)
            {
                this.newVersion = document;
                string str5 = document.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string str6 = document.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(str5, str6);
            }
            else if (!flag)
            {
                string str7 = document.SelectSingleNode("version").SelectSingleNode("versionUrl").InnerText;
                string text = document.SelectSingleNode("version").SelectSingleNode("updataTip").InnerText;
                this.LoadFlashSwf(str7, text);
            }
            else
            {
                this.IsUpdated = true;
                this.FlashLoadEvent(this, new FlashLoadArgs("LOAD_COMPLETE"));
            }
        }

        private void LoadFlashSwf(string u, string tip)
        {
            this.FlashLoadEvent(this, new FlashLoadArgs("LOADING_INIT"));
            using (WebClient client = new WebClient())
            {
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.OnDownLoadProgress);
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.OnDownLoadComplete);
                client.DownloadFileAsync(new Uri(u), localSwfUrl);
            }
        }

        private void OnDownLoadComplete(object sender, AsyncCompletedEventArgs e)
        {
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
            this.FlashLoadEvent(this, new FlashLoadArgs("LOADING_PROGRESS", e.ProgressPercentage));
        }

        public delegate void FlashLoadEventHandler(object sender, FlashLoadArgs e);
    }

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
