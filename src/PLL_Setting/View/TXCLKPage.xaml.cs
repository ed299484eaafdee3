/*
 * Builds the TXCLK page from its XAML and binds it to a new TXCLKPageViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using PLL_Editor.Model;

namespace PLL_Setting.View
{
    public partial class TXCLKPage : Page
    {
        public TXCLKPage()
        {
            InitializeComponent();
            DataContext = new TXCLKPageViewModel();
        }
    }
}
