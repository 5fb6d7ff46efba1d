/*
 * Bridge object that the page's script calls through the web control's ObjectForScripting, driving
 * the MainWindow it was built with. ComVisible is required for the browser control to expose it to
 * script.
 */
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

        /// <summary>
        /// Matches the command exactly; the mode names equal MainWindow's constants, and any
        /// unknown or differently cased command is ignored.
        /// </summary>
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
                    this.window.OnDoubleMiddleMode();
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

        /// <summary>
        /// Separate entry because it carries the chosen mode, and the mode it applies also closes
        /// the splash window.
        /// </summary>
        public void onContentInvalidate(string screenMode)
        {
            this.window.onContentInvalidated(screenMode);
        }
    }
}
