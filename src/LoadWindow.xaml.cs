/*
 * Splash window with one line of status text from its XAML, which setText replaces.
 */
namespace Ixlarel
{
    using System.Windows;

    public partial class LoadWindow : Window
    {
        public LoadWindow()
        {
            this.InitializeComponent();
        }

        public void setText(string text)
        {
            this.text.Text = text;
        }
    }
}
