/*
 * Keeps an editable list of TXCLK frequencies in step with the settings held by
 * MainWindow.iniFileHandler. The constructor loads the stored items and sorts them. The AddItem
 * command validates the typed text, puts the new item on screen and persists it. DeleteItem
 * removes the selected item from both the store and the list. When the new item's frequency
 * differs from what was typed, a dialog shows the input next to the stored value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ModernWpf.Controls;
using PLL_Editor.Model;
using System.Collections.ObjectModel;
using System.Windows;

namespace PLL_Setting
{
    public partial class TXCLKPageViewModel : ObservableObject
    {
        public ObservableCollection<TXCLKItem> TXCLKList { get; private set; } = [];
        [ObservableProperty] private string inputText;
        [ObservableProperty] private TXCLKItem selectedItem;

        /// <summary>
        /// These are generated as MaxInputValue and MinInputValue for the view, but
        /// IsCorrectNumeric reads the constants directly, so changing these fields leaves
        /// validation unchanged.
        /// </summary>
        [ObservableProperty] public int maxInputValue = Constants.MAXIMAM_FREQENCY_TXCLK;
        [ObservableProperty] public int minInputValue = Constants.MINIMAM_FREQENCY_TXCLK;

        public TXCLKPageViewModel()
        {
            TXCLKList.Clear();
            var list = MainWindow.iniFileHandler.GetTXCLKList();
            // 소팅
            list.Sort((n, n1) => n1.Frequency.CompareTo(n.Frequency));
            foreach (var item in list)
            {
                TXCLKList.Add(item);
            }
        }

        [RelayCommand]
        private void AddItem(object args)
        {
            if (args != null)
            {
                if (IsCorrectNumeric(args.ToString()))
                {
                    TXCLKItem item = new(double.Parse(args.ToString()));
                    // Index 0 puts the new item at the top, not in its sorted place, because
                    // sorting happens only in the constructor.
                    TXCLKList.Insert(0, item);
                    MainWindow.iniFileHandler.AddItem(item);
                    // Comparing a fresh parse of the text with item.Frequency shows whether the
                    // item kept the value it was given.
                    if (double.Parse(args.ToString()) != item.Frequency)
                    {
                        // 파일 생성 오류 메시지
                        var messageBox = new ContentDialog()
                        {
                            Title = Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_TITLE"),
                            Content = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_DESCRIPTION") + "\n" + args.ToString() + "→" + item.Frequency.ToString(),
                            CloseButtonText = (string)Application.Current.FindResource("MSG_BUTTON_OK")
                        };
                        // The dialog is not awaited, so the command returns while it is still
                        // open.
                        _ = messageBox.ShowAsync();
                    }
                }
                // Any non-null input is cleared, valid or not, so rejected text disappears without
                // a message.
                ClearEntry();
            }
        }

        [RelayCommand]
        private void DeleteItem()
        {
            if (SelectedItem != null)
            {
                // The store is updated before the collection while SelectedItem still refers to
                // the item being removed.
                MainWindow.iniFileHandler.RemoveItem(SelectedItem);
                TXCLKList.Remove(SelectedItem);
            }
        }

        private void ClearEntry()
        {
            InputText = string.Empty;
        }

        private bool IsCorrectNumeric(string item)
        {
            // TryParse uses the current culture, and null or non-numeric text returns false.
            if(double.TryParse(item, out double value))
            {
                // Accepts 200 to 1200 with at most three decimals, for example 250.125 passes
                // because rounding to three decimals keeps it, while 250.1255 fails.
                if(value >= Constants.MINIMAM_FREQENCY_TXCLK && value <= Constants.MAXIMAM_FREQENCY_TXCLK && Math.Round(value, 3) == value)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
    }
}
