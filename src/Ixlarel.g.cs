namespace Ixlarel
{
    using Ixlarel.updater;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms;

    public partial class MainWindow : Window
    {
        public const string SCREEN_SINGLE_LEFT = "SCREEN_SINGLE_LEFT";
        public const string SCREEN_SINGLE_RIGHT = "SCREEN_SINGLE_RIGHT";
        public const string SCREEN_DOUBLE_LEFT = "SCREEN_DOUBLE_LEFT";
        public const string SCREEN_DOUBLE_MIDDLE = "SCREEN_DOUBLE_MIDDLE";
        public const string SCREEN_DOUBLE_RIGHT = "SCREEN_DOUBLE_RIGHT";
        public Screen mainScreen;
        public Screen subScreen;
        private FlashUpdater updater = new FlashUpdater();
        private PopWindow shareWindow;
        private LoadWindow loadWindow;
        public string screenMode = "SCREEN_SINGLE_LEFT";

        public MainWindow()
        {
            this.InitializeComponent();
            this.InvalidateScreens();
            this.openLoadWindow();
            this.updater.FlashLoadEvent += new FlashUpdater.FlashLoadEventHandler(this.OnFlashLoadHandler);
            this.updater.CheckVersion();
        }

        private void btnQuit_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.webContent.InvokeScript("onQuitShare", new object[] { "quit" }); 
            this.onQuitShareMode();
            this.onContentInvalidated(this.screenMode);
        }

        private void InvalidateScreens()
        {
            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.Primary)
                {
                    this.mainScreen = screen;
                }
                else if (this.subScreen == null)
                {
                    this.subScreen = screen;
                }
            }
        }

        private void loadWebHtml()
        {
            string path = Environment.CurrentDirectory + @"\plugins\IxlarelLoginClass.html";
            Uri source = new Uri(path, UriKind.Absolute);
            this.webContent.ObjectForScripting = new ToJs(this);
            this.webContent.Navigate(source);
        }

        public void OnDouleMiddleMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_DOUBLE_MIDDLE";
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = this.mainScreen.Bounds.Width + this.subScreen.Bounds.Width;
            base.Height = this.mainScreen.Bounds.Height;
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        public void OnDoubleLeftMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_DOUBLE_LEFT";
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = this.mainScreen.Bounds.Width + this.subScreen.Bounds.Width;
            base.Height = this.mainScreen.Bounds.Height;
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        public void OnDoubleRightMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_DOUBLE_RIGHT";
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = this.mainScreen.Bounds.Width + this.subScreen.Bounds.Width;
            base.Height = this.mainScreen.Bounds.Height;
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        public void OnDoubleScreen()
        {
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = SystemParameters.VirtualScreenWidth;
            base.Height = SystemParameters.VirtualScreenHeight;
            base.Topmost = true;
        }

        private void OnFlashLoadHandler(object sender, FlashLoadArgs args)
        {
            switch (args.arg)
            {
                case "LOADING_INIT":
                    if (this.loadWindow != null)
                    {
                        this.loadWindow.setText("加载程序组件");
                    }
                    break;
                case "LOADING_PROGRESS":
                    if (this.loadWindow != null)
                    {
                        this.loadWindow.setText("程序更新进度：" + args.progress.ToString() + "%");
                    }
                    break;
                case "LOAD_COMPLETE":
                    if (this.loadWindow != null)
                    {
                        this.loadWindow.setText("正在打开程序");
                    }
                    this.loadWebHtml();
                    break;
            }
        }

        public void OnQuit()
        {
            System.Windows.Application.Current.Shutdown();
        }

        public void OnShareMode()
        {
            base.Topmost = true;
            if (this.shareWindow != null)
            {
                return;
            }
            if (this.subScreen != null)
            {
                base.Width = this.subScreen.Bounds.Width;
                base.Height = this.subScreen.Bounds.Height;
                base.Left = this.mainScreen.Bounds.Width;
                base.Top = 0.0;
            }
            else
            {
                base.Top = this.mainScreen.Bounds.Height;
            }
            this.shareWindow = new PopWindow();
            this.shareWindow.ShowInTaskbar = false;
            this.shareWindow.Topmost = true;
            this.shareWindow.Owner = this;
            this.shareWindow.Show();
            this.shareWindow.Left = SystemParameters.PrimaryScreenWidth / 2.0 - this.shareWindow.Width / 2.0;
            this.shareWindow.Top = 0.0;
            this.shareWindow.image.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.btnQuit_MouseDown);
        }

        public void onQuitShareMode()
        {
            if (this.shareWindow != null)
            {
                this.shareWindow.Close();
                this.shareWindow = null;
            }
        }

        private void openLoadWindow()
        {
            if (this.loadWindow == null)
            {
                this.loadWindow = new LoadWindow();
                this.loadWindow.ShowInTaskbar = false;
                this.loadWindow.Topmost = true;
                this.loadWindow.Show();
                this.loadWindow.setText("加载程序组件");
                this.loadWindow.Left = ((this.mainScreen.Bounds.Width / 2) - (this.loadWindow.Width / 2.0));
                this.loadWindow.Top = ((this.mainScreen.Bounds.Height / 2) - (this.loadWindow.Height / 2.0));
            }
        }

        public void OnSingleLeftMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_SINGLE_LEFT";
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = this.mainScreen.Bounds.Width;
            base.Height = this.mainScreen.Bounds.Height;
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        public void OnSingleRightMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_SINGLE_RIGHT";
            base.Left = this.mainScreen.Bounds.Width;
            base.Top = 0.0;
            base.Width = this.subScreen.Bounds.Width;
            base.Height = this.subScreen.Bounds.Height;
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        public void onContentInvalidated(string screenMode)
        {
            this.removeLoadWindow();
            this.screenMode = screenMode;
            base.Left = 0.0;
            base.Top = 0.0;
            switch (screenMode)
            {
                case SCREEN_DOUBLE_MIDDLE:
                    this.OnDouleMiddleMode();
                    break;
                case SCREEN_DOUBLE_LEFT:
                    this.OnDoubleLeftMode();
                    break;
                case SCREEN_DOUBLE_RIGHT:
                    this.OnDoubleRightMode();
                    break;
                case SCREEN_SINGLE_LEFT:
                    this.OnSingleLeftMode();
                    break;
                case SCREEN_SINGLE_RIGHT:
                    this.OnSingleRightMode();
                    break;
            }
        }

        private void removeLoadWindow()
        {
            if (this.loadWindow != null)
            {
                this.loadWindow.Close();
                this.loadWindow = null;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.OnQuit();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void webContent_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            string param = this.mainScreen.Bounds.Width + "*" + this.mainScreen.Bounds.Height;
            string str2 = null;
            if (this.subScreen != null)
            {
                str2 = this.subScreen.Bounds.Width + "*" + this.subScreen.Bounds.Height;
            }
            this.webContent.InvokeScript("setScreenParams", new object[] { param, str2 });
        }
    }
}

namespace Ixlarel.Properties
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Ixlarel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }
    }
}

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

namespace Ixlarel
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public class ToJs
    {
        private MainWindow window;

        public ToJs(MainWindow window)
        {
            this.window = window;
        }

        public void OnWebCall(string command)
        {
            switch (command)
            {
                case "SCREEN_SINGLE_LEFT":
                    this.window.OnSingleLeftMode();
                    break;
                case "SCREEN_SINGLE_RIGHT":
                    this.window.OnSingleRightMode();
                    break;
                case "SCREEN_DOUBLE_LEFT":
                    this.window.OnDoubleLeftMode();
                    break;
                case "SCREEN_DOUBLE_MIDDLE":
                    this.window.OnDouleMiddleMode();
                    break;
                case "SCREEN_DOUBLE_RIGHT":
                    this.window.OnDoubleRightMode();
                    break;
                case "onQuit":
                    this.window.OnQuit();
                    break;
                case "onShareMode":
                    this.window.OnShareMode();
                    break;
                case "onQuitShareMode":
                    this.window.onQuitShareMode();
                    break;
            }
        }

        public void onContentInvalidate(string screenMode)
        {
            this.window.onContentInvalidated(screenMode);
        }
    }
}
