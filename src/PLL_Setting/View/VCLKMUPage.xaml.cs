/*
 * Page for the VCLKMU list, which creates its own view model as data context.
 */
using PLL_Setting;
using System.Windows;
using System.Windows.Controls;

namespace PLL_Setting.View
{
    public partial class VCLKMUPage : Page
    {

        public VCLKMUPage()
        {
            InitializeComponent();
            DataContext = new VCLKMUPageViewModel();
        }

    }
}
