/*
 * Builds the VCLKM_SVS page and binds it to a new VCLKM_SVS_PageVIewModel.
 */
using System.Windows.Controls;

namespace PLL_Setting.View
{
    public partial class VCLKM_SVSPage : Page
    {
        public VCLKM_SVSPage()
        {
            InitializeComponent();
            DataContext = new VCLKM_SVS_PageVIewModel();
        }
    }
}
