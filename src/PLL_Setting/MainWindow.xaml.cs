/*
 * Hosts the main window, which opens a settings file handler from the start-up argument and shares
 * it, along with the window itself, through static properties that page view models read in their
 * constructors. Choosing a navigation item parses its tag into a DATATYPE and navigates the
 * content frame to the page type mapped for it, so each tag must spell an enum member exactly.
 * Closing the window sorts the settings file through the same handler.
 */
using ModernWpf.Controls;
using PLL_Editor.Model;
using PLL_Setting.View;
using System.Windows;

namespace PLL_Setting
{
    /// <summary>
    /// Inside PLL_Setting this enum hides PLL_Editor.Model.DATATYPE, and its member names are the
    /// strings navigation tags must match.
    /// </summary>
    public enum DATATYPE
    {
        VCLKM,
        VCLK,
        TXCLK,
        VCLKM_SVS,
        EASY_TIMING_GEN,
    };

    public partial class MainWindow
    {
        /// <summary>
        /// VCLKPageViewModel dereferences this in its constructor, so it must be assigned before
        /// any such page is created.
        /// </summary>
        public static IniFileHandler iniFileHandler { get; set; }
        public static MainWindow mainWindow { get; set; }
        static readonly IReadOnlyDictionary<DATATYPE, Type> _pages = new Dictionary<DATATYPE, Type>
        {
            { DATATYPE.VCLKM, typeof(VCLKMPage) },
            { DATATYPE.VCLK, typeof(VCLKPage) },
            { DATATYPE.TXCLK, typeof(TXCLKPage) },
            { DATATYPE.VCLKM_SVS, typeof(VCLKM_SVSPage) },
            { DATATYPE.EASY_TIMING_GEN, typeof(EasyTimingGenPage) },
        };
        public MainWindow(string arg)
        {
            iniFileHandler = new(arg);
            InitializeComponent();
            // The argument passed to the handler is also shown in the title, e.g. a window titled
            // X becomes "X  [path] ".
            Title += "  [" + arg + "] ";
            MainWindow.mainWindow = this;

        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            CloseWindows();
        }
        public void CloseWindows()
        {
            iniFileHandler.SortIni();
        }
        private async Task AsyncIniSortTask()
        {
            await Task.Run(() =>
            {
                iniFileHandler.SortIni();
            });
        }
        private void NaviView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
        {
            try
            {
                var selectedItem = (NavigationViewItem)args.SelectedItem;
                var tag = selectedItem.Tag?.ToString();
                // A missing tag makes TryParse fail and nothing happens; a numeric tag such as "7"
                // parses but has no entry, so the lookup throws and the catch below reports it.
                if (Enum.TryParse(tag, out DATATYPE type))
                {
                    ContentFrame.Navigate(_pages[type]);
                }
            }
            catch (Exception ex)
            {
                // Covers a failed cast of the selected item, a missing dictionary key and
                // exceptions from page or view model constructors, showing only the message.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
