/*
 * Hosts a web page in a topmost window and moves and resizes that window across one or two
 * monitors when the page asks. The constructor finds the primary screen and one secondary screen,
 * shows a splash window and starts the FlashUpdater check. When the updater reports LOAD_COMPLETE,
 * the page is loaded with a ToJs object as its scripting bridge. Once loaded, the page receives
 * the screen sizes and calls back through ToJs to pick a screen mode, enter or leave share mode,
 * or quit. mainScreen, subScreen, screenMode, shareWindow and loadWindow are the state these
 * handlers share.
 */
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
        /// <summary>
        /// Mode names shared with the page; ToJs.OnWebCall and onContentInvalidated switch on these
        /// exact strings.
        /// </summary>
        public const string SCREEN_SINGLE_LEFT = "SCREEN_SINGLE_LEFT";
        public const string SCREEN_SINGLE_RIGHT = "SCREEN_SINGLE_RIGHT";
        public const string SCREEN_DOUBLE_LEFT = "SCREEN_DOUBLE_LEFT";
        public const string SCREEN_DOUBLE_MIDDLE = "SCREEN_DOUBLE_MIDDLE";
        public const string SCREEN_DOUBLE_RIGHT = "SCREEN_DOUBLE_RIGHT";
        /// <summary>
        /// Primary screen, set once by InvalidateScreens in the constructor and read by every
        /// sizing method.
        /// </summary>
        public Screen mainScreen;
        /// <summary>
        /// First non-primary screen in Screen.AllScreens, or null on a single monitor; the double
        /// modes, the single right mode and the share layout need it set.
        /// </summary>
        public Screen subScreen;
        private FlashUpdater updater = new FlashUpdater();
        /// <summary>
        /// Non-null only while share mode is on; OnShareMode and onQuitShareMode use it as the
        /// on/off flag.
        /// </summary>
        private PopWindow shareWindow;
        /// <summary>
        /// Splash window; once removeLoadWindow has closed it this is null, so later status events
        /// only skip the text update.
        /// </summary>
        private LoadWindow loadWindow;
        /// <summary>
        /// Last requested mode, which btnQuit_MouseDown reapplies when share mode is left.
        /// </summary>
        public string screenMode = "SCREEN_SINGLE_LEFT";

        public MainWindow()
        {
            this.InitializeComponent();
            // Must run before openLoadWindow, which centres the splash on mainScreen.
            this.InvalidateScreens();
            this.openLoadWindow();
            // Attached before CheckVersion because the updater can raise LOAD_COMPLETE before
            // CheckVersion returns, when the server is unreachable or nothing needs downloading.
            this.updater.FlashLoadEvent += new FlashUpdater.FlashLoadEventHandler(this.OnFlashLoadHandler);
            this.updater.CheckVersion();
        }

        /// <summary>
        /// Click handler on the share window's image: it tells the page that share mode ended,
        /// closes the share window, then reapplies screenMode so the main window leaves the
        /// share-mode size and returns to its previous layout.
        /// </summary>
        private void btnQuit_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.webContent.InvokeScript("onQuitShare", new object[] { "quit" }); 
            this.onQuitShareMode();
            this.onContentInvalidated(this.screenMode);
        }

        /// <summary>
        /// mainScreen is the primary screen and subScreen is the first other screen in AllScreens
        /// order. For example, with three monitors where the primary is listed second, subScreen is
        /// the first one and the third is ignored. A later call keeps an existing subScreen.
        /// </summary>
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

        /// <summary>
        /// ObjectForScripting is set before Navigate so page script can reach ToJs through
        /// window.external from its first run. The page is read from plugins under the current
        /// directory, the same folder FlashUpdater fills.
        /// </summary>
        private void loadWebHtml()
        {
            string path = Environment.CurrentDirectory + @"\plugins\IxlarelLoginClass.html";
            Uri source = new Uri(path, UriKind.Absolute);
            this.webContent.ObjectForScripting = new ToJs(this);
            this.webContent.Navigate(source);
        }

        /// <summary>
        /// Stretches across both monitors from the desktop origin, taking the second screen to sit
        /// right of the primary at the same top. With a 1920x1080 main screen and a 1280x1024 sub
        /// screen, the window is 3200x1080. The three double modes set identical geometry and
        /// differ only in the recorded screenMode.
        /// </summary>
        public void OnDoubleMiddleMode()
        {
            base.Topmost = true;
            this.screenMode = "SCREEN_DOUBLE_MIDDLE";
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = this.mainScreen.Bounds.Width + this.subScreen.Bounds.Width;
            base.Height = this.mainScreen.Bounds.Height;
            // Each mode change closes any share window and then tells the page to redo its layout.
            this.onQuitShareMode();
            this.webContent.InvokeScript("onChangeScreenMode", new object[0]);
        }

        /// <summary>
        /// Same geometry as OnDoubleMiddleMode; only the recorded mode differs.
        /// </summary>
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

        /// <summary>
        /// Same geometry as OnDoubleMiddleMode; only the recorded mode differs.
        /// </summary>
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

        /// <summary>
        /// Covers the whole virtual desktop as SystemParameters reports it, in WPF units, rather
        /// than summing the two screens' pixel bounds. Unlike the mode methods, it leaves
        /// screenMode, the share window and the page untouched.
        /// </summary>
        public void OnDoubleScreen()
        {
            base.Left = 0.0;
            base.Top = 0.0;
            base.Width = SystemParameters.VirtualScreenWidth;
            base.Height = SystemParameters.VirtualScreenHeight;
            base.Topmost = true;
        }

        /// <summary>
        /// Receives the updater's status events. Each status rewrites the splash text while the
        /// splash is open, and only LOAD_COMPLETE moves startup on by loading the page. The splash
        /// itself stays open until the page calls onContentInvalidated.
        /// </summary>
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
                        // For example, progress 42 shows the progress label followed by 42%.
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
            // Ends the whole application, closing every window.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// With a second screen, this moves the main window onto that screen at Left equal to the
        /// primary width, then puts a small topmost share window at the top centre of the primary
        /// screen. Without a second screen, it only moves the main window down by the primary
        /// height. A repeat call while the share window exists changes nothing but Topmost.
        /// </summary>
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
            // Owned, so it stays above the main window and closes with it.
            this.shareWindow.Owner = this;
            this.shareWindow.Show();
            // For example, a primary width of 1920 and a 200-wide share window give Left 860.
            this.shareWindow.Left = SystemParameters.PrimaryScreenWidth / 2.0 - this.shareWindow.Width / 2.0;
            this.shareWindow.Top = 0.0;
            // Clicking the share window's image leaves share mode.
            this.shareWindow.image.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.btnQuit_MouseDown);
        }

        /// <summary>
        /// Does nothing when share mode is off, which is why every mode change can call it.
        /// </summary>
        public void onQuitShareMode()
        {
            if (this.shareWindow != null)
            {
                this.shareWindow.Close();
                this.shareWindow = null;
            }
        }

        /// <summary>
        /// Creates the splash only once and centres it on the primary screen. Bounds are ints, so
        /// halving truncates: a 1365-wide screen and a 400-wide splash give Left 682 - 200 = 482.
        /// </summary>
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

        /// <summary>
        /// Fills the primary screen exactly.
        /// </summary>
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

        /// <summary>
        /// Fills the second screen, taken to sit right of the primary at Left equal to the primary
        /// width.
        /// </summary>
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

        /// <summary>
        /// Entry point the page calls through ToJs once its content is ready. It closes the splash,
        /// stores the mode, resets the position, then applies the mode. An unknown mode string
        /// matches no case, so only the splash closing, the stored string and the move to 0,0 take
        /// effect.
        /// </summary>
        public void onContentInvalidated(string screenMode)
        {
            this.removeLoadWindow();
            this.screenMode = screenMode;
            base.Left = 0.0;
            base.Top = 0.0;
            switch (screenMode)
            {
                case SCREEN_DOUBLE_MIDDLE:
                    this.OnDoubleMiddleMode();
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

        /// <summary>
        /// Closing the main window shuts the application down, so other open windows, such as the
        /// unowned splash, cannot keep the process alive.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.OnQuit();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// After each page load, passes the screen sizes as width*height strings, for example
        /// 1920*1080; the second argument is null on a single monitor.
        /// </summary>
        private void webContent_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            string mainSize = this.mainScreen.Bounds.Width + "*" + this.mainScreen.Bounds.Height;
            string subSize = null;
            if (this.subScreen != null)
            {
                subSize = this.subScreen.Bounds.Width + "*" + this.subScreen.Bounds.Height;
            }
            this.webContent.InvokeScript("setScreenParams", new object[] { mainSize, subSize });
        }
    }
}
