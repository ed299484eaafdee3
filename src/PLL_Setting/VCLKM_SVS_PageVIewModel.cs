/*
 * Backs a page that lists VCLKM items, loaded from MainWindow.iniFileHandler and sorted by
 * descending frequency. The add and delete commands change both the observable list and the ini
 * handler, so the page and the stored data stay in step. Entered values are checked, divided by
 * eight, and stored as new items.
 */
using ModernWpf.Controls;
using PLL_Editor.Model;
using System.Collections.ObjectModel;
using System.Windows;

using Application = System.Windows.Application;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;


namespace PLL_Setting
{
    public partial class VCLKM_SVS_PageVIewModel : ObservableObject
    {
        public ObservableCollection<VCLKMItem> VCLKM_SVSList { get; private set; } = new ObservableCollection<VCLKMItem>();
        [ObservableProperty]
        string? inputText;
        [ObservableProperty]
        public int maxInputValue = 9600;
        [ObservableProperty]
        public int minInputValue = 8;
        [ObservableProperty]
        private VCLKMItem? selectedItem;
        public VCLKM_SVS_PageVIewModel()
        {
            VCLKM_SVSList.Clear();
            var temp = MainWindow.iniFileHandler.GetVCLKMList();
            // The comparer's arguments are swapped, which gives descending order: 1200 sorts
            // before 100.
            temp.Sort((item, item1) =>
            {
                return item1.Frequency.CompareTo(item.Frequency);
            });
            foreach (var item in temp)
            {
                VCLKM_SVSList.Add(item);
            }
        }

        [RelayCommand]
        private void AddItem(object? args)
        {
            if (args is not null)
            {
                if (IsCorrectNumeric(args.ToString()))
                {
                    // The entered value is divided by eight before it builds the item, so an entry
                    // of 800 gives an item built from 100.
                    var newVCLKM = new VCLKMItem(double.Parse(args.ToString()) / 8);
                    // Inserting at index 0 skips the sort, so a new item shows first whatever its
                    // frequency.
                    VCLKM_SVSList.Insert(0, newVCLKM);
                    MainWindow.iniFileHandler.AddItem(newVCLKM);
                    // Shows the warning whenever the stored frequency times eight differs from the
                    // entered value; the message shows the input, an arrow, then the reached bitrate.
                    if (double.Parse(args.ToString()) != (newVCLKM.Frequency * 8))
                    {
                        ContentDialog msgbox = new();
                        msgbox.Title = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_TITLE");
                        msgbox.Content = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_DESCRIPTION") + "\n" + args.ToString() + "→" + newVCLKM.Bitrate.ToString();
                        msgbox.CloseButtonText = (string)Application.Current.FindResource("MSG_BUTTON_OK");
                        // ShowAsync is not awaited, so the command returns while the dialog is
                        // still open.
                        msgbox.ShowAsync();

                    }
                }
                // This runs even when validation fails, so a rejected entry is also cleared.
                ClearEntry();
            }
        }
        [RelayCommand]
        private void DeleteItem()
        {
            if (SelectedItem is not null)
            {
                // Both removals use the same selected instance, so it must be the object held in
                // the list.
                MainWindow.iniFileHandler.RemoveItem(SelectedItem);
                VCLKM_SVSList.Remove(SelectedItem);
            }
        }
        private void ClearEntry()
        {
            InputText = string.Empty;
        }
        private bool IsCorrectNumeric(string item)
        {
            // Text that does not parse, such as an empty string, returns false.
            if (double.TryParse(item, out var value))
            {
                // Accepts only 8 to 9600 with at most three decimals: rounding to three decimals
                // must keep the value, so 100.125 passes and 100.1255 fails.
                if (value >= 8 && value <= 9600 && Math.Round(value, 3) == value)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
