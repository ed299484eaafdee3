/*
 * Backs the VCLKMU page. It loads saved entries from the ini handler into a list sorted by
 * descending frequency, accepts new target frequencies from the input, and lets the user copy or
 * delete the selected entry. New items go to the front of the list and are saved at once, and
 * deletions remove the item from both the handler and the list. A dialog warns when the generated
 * frequency differs from the value entered.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ModernWpf.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using Model = PLL_Editor.Model;

namespace PLL_Setting
{
    /// <summary>
    /// VCLKMU用のViewModelです
    /// </summary>
    public partial class VCLKMUPageViewModel : ObservableObject
    {

        public VCLKMUPageViewModel()
        {
            VCLKMUList.Clear();
            // VCLKMU一覧取得
            var dataList = MainWindow.iniFileHandler.GetVCLKMUList();
            //読み込み終わった後にソートする

            dataList.Sort((n, n1) => n1.Frequency.CompareTo(n.Frequency));
            //VCLKMU用リスト更新
            foreach (var dataItem in dataList)
            {
                VCLKMUList.Add(dataItem);
            }
        }

        [ObservableProperty]
        private string inputText;

        [ObservableProperty]
        public int maxInputValue = 1200;

        [ObservableProperty]
        public int minInputValue = 1;

        /// <summary>
        /// This is the bound list, and its order is the display order: loaded entries run by
        /// descending frequency, with later additions inserted in front of them.
        /// </summary>
        public ObservableCollection<Model.VCLKMUItem> VCLKMUList { private set; get; } = new();

        [ObservableProperty]
        Model.VCLKMUItem selectedItem;

        [RelayCommand]
        void CopyItem()
        {
            // 選択中の要素があればその値をクリップボードへコピーする
            if (selectedItem != null)
            {
                // A値、B値、C値、D値、E値の値がほしい
                string tmpText = selectedItem.PLLValues.A + "," + selectedItem.PLLValues.B + "," + selectedItem.PLLValues.C + "," + selectedItem.PLLValues.D + "," + selectedItem.PLLValues.E;
                // The copied text is the A to E values joined by commas, without the OSC
                // frequency.
                Clipboard.SetData(DataFormats.Text, tmpText);
            }
        }

        [RelayCommand]
        void AddItem(object args)
        {
            if (args != null)
            {
                // リスト表示の更新
                if (IsCorrectNumeric(args.ToString()))
                {
                    // Only input between 1 and 1200 with at most three decimals reaches here, and
                    // the item's frequency may still be floored below it.
                    Model.VCLKMUItem vCLKMUItem = new(double.Parse(args.ToString()));
                    VCLKMUList.Insert(0, vCLKMUItem);
                    // 保存処理
                    MainWindow.iniFileHandler.AddItem(vCLKMUItem);

                    // 入力値と生成された周波数が異なる場合はエラー表示を行う
                    if (double.Parse(args.ToString()) != vCLKMUItem.Frequency)
                    {
                        // The item stays in the list and the file even when its frequency differs,
                        // and the dialog only reports the mismatch.
                        ContentDialog dialog = new()
                        {
                            Title = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_TITLE"),
                            Content = (string)Application.Current.FindResource("MSG_ERR_GENERATE_FAILED_DESCRIPTION") + "\n" + args.ToString() + "→" + vCLKMUItem.Frequency.ToString(),
                            CloseButtonText = (string)Application.Current.FindResource("MSG_BUTTON_OK")
                        };
                        // The dialog is not awaited, so the command returns while it is still
                        // open.
                        _ = dialog.ShowAsync();
                    }
                }
                // The input is cleared whether or not it was accepted.
                ClearEntry();
            }
        }

        /// <summary>
        /// 数値として正常かどうかを判定します
        /// </summary>
        /// <param name="item">入力された文字列</param>
        bool IsCorrectNumeric(string item)
        {
            // 数値変換できるかどうか
            if (double.TryParse(item, out double number))
            {
                // 正常な値かどうか
                if (number >= 1 && number <= 1200 && Math.Round(number, 3) == number)
                {
                    // For example, 148.5 passes, while 0.5, 1500 and 148.5005 fail.
                    return true;
                }
                return false;
            }
            else { return false; }
        }

        [RelayCommand]
        void DeleteItem()
        {
            // 削除処理
            if (selectedItem != null)
            {
                MainWindow.iniFileHandler.RemoveItem(selectedItem);
                VCLKMUList.Remove(selectedItem);
            }
        }

        void ClearEntry()
        {
            InputText = string.Empty;
        }
    }
}
