/*
 * Starts the application: loads Japanese or English string resources by UI language, then picks a
 * mode from the arguments. Given a PLL type and a frequency, it runs the matching divider search
 * and reports OK or NG and the values to the parent console. It then sets frequency and values on
 * IniFileHandlerSVM for the file at Constants.SVM_INI_FILE_PATH, writes them and shuts down
 * without a window. Otherwise it opens MainWindow on an existing file named by the first argument,
 * on the file at Constants.INI_FILE_PATH, or on a .svo file chosen in a dialog, shutting down if
 * the dialog returns Cancel or None.
 */
using System;
using System.IO;
using System.Windows;
using PLL_Editor.Model;

namespace PLL_Setting
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set during startup before any window is created; null! only suppresses the nullable
        /// warning until then.
        /// </summary>
        static public ResourceDictionary resourceDictionary { get; set; } = null!;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //　現在のシステムのカルチャ情報から言語を判定する
            string cultureName = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            //　ResourceDictionaryのURIを判断中の言語に合わせて更新する
            if (cultureName == "ja")
            {
                // Only Japanese gets its own file; every other language falls back to English.
                resourceDictionary.Source = new Uri(
                    "Resources/StringResource." + cultureName + ".xaml", UriKind.Relative);
            }
            else
            {
                resourceDictionary.Source = new Uri(
                    "Resources/StringResource.en.xaml", UriKind.Relative);
            }

            //周波数を指定する
            double frequency = 0;

            //pllを指定したのが何か確認する。0:vclkm, 1:vclk
            int pllType = 0;

            //resourceDictionaryを指定する
            App.resourceDictionary = resourceDictionary;
            // Merging here makes the strings resolvable for windows created later in this method.
            this.Resources.MergedDictionaries.Add(App.resourceDictionary);

            if (e.Args.Length >= 2)
            {
                // Both arguments must parse; otherwise control falls through to the file handling
                // below, which treats Args[0] as a path. double.TryParse uses the current culture,
                // so the decimal separator follows system settings.
                if (int.TryParse(e.Args[0], out pllType))
                {
                    if (double.TryParse(e.Args[1], out frequency))
                    {

                        //現在のPLLの設定状態を確認
                        // The settings file path is relative to the current directory.
                        string iniFilePath = Path.GetFullPath(Constants.SVM_INI_FILE_PATH);

                        IniFileHandlerSVM iniFileHandlerSVM = new(iniFilePath);

                        writeConsole(frequency + "");
                        writeConsole(iniFilePath);

                        // 0 selects VCLKM and 1 selects VCLK; any other integer writes nothing but
                        // still shuts down.
                        switch (pllType)
                        {
                            case 0:
                                VCLKMItem vclkm = new(frequency);
                                // The comparison is exact against a value floored to three
                                // decimals, so a request with more decimals, or one the dividers
                                // cannot reach, prints NG.
                                if (frequency != vclkm.Frequency)
                                {
                                    writeConsole("NG");
                                    writeConsole($"actual: {vclkm.Frequency}");
                                }
                                else
                                {
                                    writeConsole("OK");
                                }
                                writeConsole($"{vclkm.PLLValues.A}, {vclkm.PLLValues.B}, {vclkm.PLLValues.C}, {vclkm.PLLValues.D}, {vclkm.PLLValues.E}");

                                string vclkm_value = $"{vclkm.PLLValues.A}, {vclkm.PLLValues.B}, {vclkm.PLLValues.C}, {vclkm.PLLValues.D}, {vclkm.PLLValues.E}";

                                // The frequency is written as text and the five values as one
                                // comma-separated string; WriteSVMIniKey is called only after both
                                // keys are set.
                                iniFileHandlerSVM.SVMIni.INIKEY_VCLKM0 = $"{vclkm.Frequency}";
                                iniFileHandlerSVM.SVMIni.INIKEY_VCLKM0_VAL = vclkm_value;

                                iniFileHandlerSVM.WriteSVMIniKey();
                                break;

                            case 1:
                                VCLKItem vclk = new(frequency);
                                if (frequency != vclk.Frequency)
                                {
                                    writeConsole("NG");
                                    writeConsole($"actual: {vclk.Frequency}");
                                }
                                else
                                {
                                    writeConsole("OK");
                                }
                                // VCLK values go out in their stored minus-one form, unlike VCLKM
                                // values.
                                string vclk_value = $"{vclk.PLLValues.A}, {vclk.PLLValues.B}, {vclk.PLLValues.C}, {vclk.PLLValues.D}, {vclk.PLLValues.E}";

                                iniFileHandlerSVM.SVMIni.INIKEY_VCLK0 = $"{vclk.Frequency}";
                                iniFileHandlerSVM.SVMIni.INIKEY_VCLK0_VAL = vclk_value;

                                iniFileHandlerSVM.WriteSVMIniKey();

                                break;
                        }



                        // Ends the command-line run without creating any window.
                        Shutdown(0);

                        return;
                    }
                }
            }

            // Reached with fewer than two arguments, or when the first two did not parse.
            if (e.Args.Length != 0)
            {
                //引数が何かある場合はそれを渡す
                if (File.Exists(e.Args[0]))
                {
                    MainWindow mainWindow = new MainWindow(e.Args[0]);
                    mainWindow.Show();

                    return;
                }
            }

            //カレントディレクトリにファイルがあったらのファイル
            if (File.Exists(Constants.INI_FILE_PATH))
            {
                // INI_FILE_PATH is checked as a relative path, so it is found only in the current
                // directory.
                string defaultFilePath = Path.GetFullPath(Constants.INI_FILE_PATH);

                MainWindow mainWindow = new MainWindow(defaultFilePath);
                mainWindow.Show();

                return;
            }

            // The NG line goes to the parent console, if there is one, before the dialog opens.
            writeConsole("NG");

            //ファイルの選択画面に行く
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog svoFileDialog = new();
            svoFileDialog.Title = "SVOgenerator.svo ファイルを選択してください";
            svoFileDialog.RestoreDirectory = true;
            svoFileDialog.IsFolderPicker = false;

            svoFileDialog.Filters.Add(new Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogFilter("SVO", @"*.svo"));

            Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult res = svoFileDialog.ShowDialog();

            // Only Ok opens a window; Cancel and None shut the application down.
            if (res == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                MainWindow mainWindow = new MainWindow(Path.GetFullPath(svoFileDialog.FileName));
                mainWindow.Show();

                return;
            }
            else if (res == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Cancel) Shutdown(0);
            else if (res == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.None) Shutdown(0);
        }

        //debug用の関数
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool AttachConsole(uint dwProcessId);

        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        public static extern bool FreeConsole();

        /// <summary>
        /// 0xFFFFFFFF is ATTACH_PARENT_PROCESS, which attaches to the console of the launching
        /// process; when there is none, the message is dropped and false is returned. The console
        /// is freed after each message, so every call attaches again.
        /// </summary>
        private bool writeConsole(string msg)
        {
            if (AttachConsole(0xFFFFFFFF))
            {
                StreamWriter wStreamWriter = new(Console.OpenStandardOutput());
                wStreamWriter.WriteLine(msg);
                wStreamWriter.Flush();
                FreeConsole();

                return true;
            }
            return false;
        }
    }
}
