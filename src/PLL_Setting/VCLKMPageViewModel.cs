/*
 * Maintains the VCLKM frequency list shown on the page and mirrors each add and remove into
 * MainWindow.iniFileHandler, with the same load, validate, persist and warn steps as the TXCLK
 * page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ModernWpf.Controls;
using PLL_Editor.Model;
using System.Collections.ObjectModel;
using System.Windows;

namespace PLL_Setting
{
    public partial class VCLKMPageViewModel : ObservableObject
    {
        public ObservableCollection<VCLKMItem> VCLKMList { get; private set; } = [];
        [ObservableProperty] private string inputText;
        [ObservableProperty] private VCLKMItem selectedItem;

        /// <summary>
        /// The generated MaxInputValue and MinInputValue only expose the limits for binding,
        /// because validation reads the constants itself.
        /// </summary>
        [ObservableProperty] public int maxInputValue = Constants.MAXIMAM_FREQENCY_VCLKM;
        [ObservableProperty] public int minInputValue = Constants.MINIMAM_FREQENCY_VCLKM;

        public VCLKMPageViewModel()
        {
            VCLKMList.Clear();
            var list = MainWindow.iniFileHandler.GetVCLKMList();
            // 소팅
            list.Sort((n, n1) => n1.Frequency.CompareTo(n.Frequency));
            foreach (var item in list)
            {
                VCLKMList.Add(item);
            }
        }

        [RelayCommand]
        private void AddItem(object args)
        {
            // Null and invalid input are rejected together, and nothing is added or stored.
            if (args != null && IsCorrectNumeric(args.ToString()))
            {
                VCLKMItem item = new(double.Parse(args.ToString()));
                VCLKMList.Insert(0, item);

                MainWindow.iniFileHandler.AddItem(item);

                // A mismatch means the item did not keep the typed value, and the dialog reports
                // it as input→stored.
                if (double.Parse(args.ToString()) != item.Frequency)
                {
                    // 파일 생성 오류 메시지
                    var messageBox = new ContentDialog()
                    {
                        Title = Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_TITLE"),
                        Content = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_DESCRIPTION") + "\n" + args.ToString() + "→" + item.Frequency.ToString(),
                        CloseButtonText = (string)Application.Current.FindResource("MSG_BUTTON_OK")
                    };
                    _ = messageBox.ShowAsync();
                }

            }
            // This runs on every call, including null or rejected input, so the entry box always
            // ends up empty.
            ClearEntry();
        }

        [RelayCommand]
        private void DeleteItem()
        {
            if (SelectedItem != null)
            {
                MainWindow.iniFileHandler.RemoveItem(SelectedItem);
                VCLKMList.Remove(SelectedItem);
            }
        }

        private void ClearEntry()
        {
            InputText = string.Empty;
        }

        private bool IsCorrectNumeric(string item)
        {
            if (double.TryParse(item, out double value))
            {
                // The rounding test rejects more than three decimal places: a fraction of .1234
                // rounds to .123 and fails, while .125 is kept and passes.
                if (value >= Constants.MINIMAM_FREQENCY_VCLKM && value <= Constants.MAXIMAM_FREQENCY_VCLKM && Math.Round(value, 3) == value)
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
