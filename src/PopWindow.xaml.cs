/*
 * Window defined by its XAML; MainWindow uses its image element as a quit button.
 */
namespace Ixlarel
{
    using System.Windows;

    public partial class PopWindow : Window
    {
        public PopWindow()
        {
            this.InitializeComponent();
        }
    }
}
