/*
 * Builds the VCLK page and binds it to a new VCLKPageViewModel, which loads its list from the file
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using PLL_Editor.Model;

namespace PLL_Setting.View
{
    public partial class VCLKPage : Page
    {
        public VCLKPage()
        {
            InitializeComponent();
            DataContext = new VCLKPageViewModel();
        }
    }
}
