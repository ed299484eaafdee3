/*
 * Shows the easy timing generator page and gives it a new EasyTimingGenViewModel as its data
 * context on construction.
 */
using PLL_Editor.Model;
using System.Windows;
using System.Windows.Controls;

namespace PLL_Setting.View
{
    public partial class EasyTimingGenPage : Page
    {
        public EasyTimingGenPage()
        {
            InitializeComponent();
            DataContext = new EasyTimingGenViewModel();
        }
    }
}
