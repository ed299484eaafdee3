/*
 * Backs the VCLK page: it loads VCLK entries from the shared file handler in descending frequency
 * order, then keeps the displayed collection and the handler in step as the user adds or deletes
 * entries. A new value is accepted only when it parses, lies in the inclusive VCLK range and has
 * at most three decimals; if the created item's frequency differs from the typed value, a dialog
 * shows both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ModernWpf.Controls;
using PLL_Editor.Model;
using System.Collections.ObjectModel;
using System.Windows;

namespace PLL_Setting
{
    public partial class VCLKPageViewModel : ObservableObject
    {
        /// <summary>
        /// The generated InputText property is emptied after every add attempt, valid or not.
        /// </summary>
        [ObservableProperty]
        string inputText;
        public ObservableCollection<VCLKItem> VCLKList { get; private set; } = [];
        [ObservableProperty]
        public int maxInputValue = Constants.MAXIMAM_FREQENCY_VCLK;
        [ObservableProperty]
        public int minInputValue = Constants.MINIMAM_FREQENCY_VCLK;
        [ObservableProperty]
        private VCLKItem selectedItem;
        public VCLKPageViewModel()
        {
            VCLKList.Clear();
            List<VCLKItem> sortedItems = MainWindow.iniFileHandler.GetVCLKList();
            // Comparing n1 against n reverses the order, so 80, 200, 150 becomes 200, 150, 80.
            sortedItems.Sort((VCLKItem n, VCLKItem n1)
                => { return n1.Frequency.CompareTo(n.Frequency); });
            foreach (VCLKItem entry in sortedItems)
            {
                VCLKList.Add(entry);
            }
        }

        /// <summary>
        /// The command parameter arrives as args; a null parameter does nothing at all, not even
        /// clearing the input.
        /// </summary>
        [RelayCommand]
        private void AddItem(object args)
        {
            if (args != null)
            {
                if (IsCorrectNumeric(args.ToString()) == true)
                {
                    VCLKItem v = new(double.Parse(args.ToString()));
                    // New items go to the top rather than their sorted place: with 200 and 100
                    // listed, adding 150 gives 150, 200, 100 until the list is reloaded.
                    VCLKList.Insert(0, v);
                    MainWindow.iniFileHandler.AddItem(v);

                    // Exact comparison, so any change the item makes to the typed value, however
                    // small, triggers the dialog.
                    if (double.Parse(args.ToString()) != v.Frequency)
                    {
                        ContentDialog dialog = new ContentDialog();
                        dialog.Title = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_TITLE");
                        dialog.Content = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_DESCRIPTION") + "\n" + args.ToString() + "→" + v.Frequency.ToString();
                        dialog.CloseButtonText = (string)Application.Current.FindResource("MSG_BUTTON_OK");
                        // The dialog task is not awaited, so the input is cleared while the dialog
                        // is still open.
                        dialog.ShowAsync();
                    }
                }
                // Rejected input is also discarded here, with no message shown.
                ClearEntry();
            }
        }
        [RelayCommand]
        private void DeleteItem()
        {
            // With nothing selected the command does nothing; otherwise the handler drops the item
            // before the displayed list does.
            if (SelectedItem != null)
            {
                MainWindow.iniFileHandler.RemoveItem(SelectedItem);
                VCLKList.Remove(SelectedItem);
            }
        }

        private void ClearEntry()
        {
            InputText = string.Empty;
        }

        private bool IsCorrectNumeric(string? item)
        {
            // Parsing follows the current culture, so the decimal separator accepted depends on
            // system settings.
            if (double.TryParse(item, out double v) == true)
            {
                if (v >= Constants.MINIMAM_FREQENCY_VCLK && v <= Constants.MAXIMAM_FREQENCY_VCLK)
                {
                    // Allows at most three decimal places: rounding keeps 100.125, so it passes, but
                    // not 100.1255.
                    if (Math.Round(v, 3) == v)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }
}
