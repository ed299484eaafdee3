/*
 * Backs a video timing editor. It loads the MIPI pixel format, lane count, data rate and the sync
 * and porch sizes from the SVO ini data in MainWindow.iniFileHandler, and keeps the working
 * geometry in VideoViewValues. Text inputs and combo selections pass through change handlers and
 * commands that parse the text, update VideoViewValues and call VideoViewUpdate. That call
 * rebuilds the preview layout properties and a new NvVideoTiming on the thread pool. Status gates
 * this: nothing runs while it is INITIALIZING, a run sets CALCURATING and then STANDBY. Saving
 * hands NvVideoTiming and VideoViewValues back to the ini handler, writes the file and closes the
 * main window.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ModernWpf.Controls;
namespace PLL_Setting;
/*
什么是Source Generators?

Source Generators是Roslyn编译器的一个功能，它允许在编译期间生成额外的源代码。这些生成的代码会与项目一起编译。

CommunityToolkit中的生成器应用

CommunityToolkit.Mvvm使用源生成器自动生成:
1、属性变更通知方法

例如，当你定义Name字段时，生成器会创建OnNameChanged(string value)方法
2、命令属性

为字段生成对应的ICommand类型属性

相当于VC++中类向导的功能,可以直接生成
*/

/// <summary>
/// 视频时序生成ViewModel
/// </summary>
internal partial class EasyTimingGenViewModel : ObservableObject
{
    [ObservableProperty] public int maxInputValue = 1200;
    [ObservableProperty] public int minInputValue = 200;

    #region Properties
    /// <summary>
    /// Raw text from the inputs. Each setter's generated change handler parses it into
    /// VideoViewValues, so the text can be non-numeric while VideoViewValues keeps the last valid
    /// number.
    /// </summary>
    [ObservableProperty] private string _inputValidWidth;
    [ObservableProperty] private string _inputValidHeight;
    [ObservableProperty] private string _inputSyncTop;
    [ObservableProperty] private string _inputSyncLeft;
    [ObservableProperty] private string _inputPorchTop;
    [ObservableProperty] private string _inputPorchButtom;
    [ObservableProperty] private string _inputPorchLeft;
    [ObservableProperty] private string _inputPorchRight;
    [ObservableProperty] private string _inputTargetFPS;

    /// <summary>
    /// Working geometry that the Input handlers and AddItem commands write to, and the source for
    /// both the layout preview and NvVideoTiming.
    /// </summary>
    [ObservableProperty] private VideoView _videoViewValues;
    /// <summary>
    /// Preview sizes and margins derived from VideoViewValues by VideoViewLayoutUpdate, which is
    /// the only code here that writes them.
    /// </summary>
    [ObservableProperty] private double _pixelWidth;
    [ObservableProperty] private double _lineHeight;
    [ObservableProperty] private double _porchWidth;
    [ObservableProperty] private double _syncTop;
    [ObservableProperty] private double _syncLeft;
    [ObservableProperty] private double _porchHeight;
    [ObservableProperty] private double _porchRight;
    [ObservableProperty] private double _porchLeft;
    [ObservableProperty] private double _porchButtom;
    [ObservableProperty] private double _porchTop;
    [ObservableProperty] private double _validWidth;
    [ObservableProperty] private double _validHeight;
    [ObservableProperty] private Thickness _porchMargin;
    [ObservableProperty] private Thickness _syncMargin;
    /// <summary>
    /// Set only when InputTargetFPS parses as a float, then passed unchanged to NvVideoTiming.
    /// </summary>
    [ObservableProperty] private float _targetFPS;
    /// <summary>
    /// nv parameter using generate ini file for sending to the panel. from view.
    /// </summary>
    [ObservableProperty] public PLL_Editor.Model.NvVideoTiming nvVideoTiming;


    /// <summary>
    /// The entry with Id 0 and no VCLKM item selects the auto-generate path in VideoViewUpdateTask.
    /// The constructor appends one entry per VCLKM item, so each entry's Id equals its index in
    /// this list.
    /// </summary>
    [ObservableProperty] public ObservableCollection<combo_Format_rate> mipi_rate_list = new ObservableCollection<combo_Format_rate>()
    {
        new combo_Format_rate(0, "Auto Generate", null),
    };
    [ObservableProperty] public combo_Format_rate selectedMipi_rate;

    [ObservableProperty] public ObservableCollection<combo_Format> pixelFormat = new ObservableCollection<combo_Format>()
    {
        new combo_Format(0, "YCbCr422"),
        new combo_Format(1, "RGB888")
    };

    [ObservableProperty] public combo_Format selectedPixelFormatValue;

    [ObservableProperty] public ObservableCollection<int> laneCount = new ObservableCollection<int>()
    {
        1,2,3,4
    };
    /// <summary>
    /// Holds the lane count itself (the list offers 1 to 4), not an index into LaneCount.
    /// </summary>
    [ObservableProperty] public int selectedLaneCountValue;

    public ObservableCollection<PLL_Editor.Model.VCLKMItem> VCLKMList { get; private set; } = new ObservableCollection<PLL_Editor.Model.VCLKMItem>();

    /// <summary>
    /// Gates background recalculation, while SortStatus separately tracks the one-time ini sort.
    /// </summary>
    [ObservableProperty] public Status status;
    [ObservableProperty] public Status sortStatus;

    #endregion

    #region Constructor
    public EasyTimingGenViewModel()
    {
        // Argument order, as read back in VideoViewLayoutUpdate, is width, height, vertical back
        // and front porch, horizontal back and front porch, vertical sync, horizontal sync. The
        // defaults are 640x480 with 50 for each porch and 300 for each sync.
        VideoViewValues = new VideoView(640, 480, 50, 50, 50, 50, 300, 300);

        // Fills the preview properties from the defaults before any ini value is read.
        VideoViewLayoutUpdate();

        // 
        // LoadValuesFromIniFile.
        // PixelFormat, LaneCount, mipi_rate, InputValidWidth, InputValidHeight, InputSyncTop, InputSyncLeft, 
        // InputPorchTop, InputPorchButtom, InputPorchLeft, InputPorchRight, InputTargetFPS
        //
        var sVOIni = MainWindow.iniFileHandler.SVOIni;
        var vCLKMList = MainWindow.iniFileHandler.GetVCLKMList();
        // The format is stored as a number, parsed as float and truncated before indexing
        // PixelFormat. For example, "1" or "1.0" selects RGB888 and "0" selects YCbCr422. A value
        // of 2 or more is outside the list and throws.
        SelectedPixelFormatValue = PixelFormat[(int)float.Parse(sVOIni.INIKEY_MIPI_PIXEL_FORMAT)];

        if (null != sVOIni.INIKEY_MIPI_LANECOUNT)
        {
            // Same float-then-truncate rule for lane count, which is stored as the count itself. A
            // missing key falls back to two lanes.
            SelectedLaneCountValue = (int)float.Parse(sVOIni.INIKEY_MIPI_LANECOUNT);
        }
        else
        {
            SelectedLaneCountValue = 2;
        }
        // Starts at Auto Generate, which stays selected if no listed bitrate matches the stored
        // data rate.
        SelectedMipi_rate = Mipi_rate_list[0];
        // Starts at 1 because Mipi_rate_list already holds the Auto Generate entry at index 0, so
        // index always points at the entry being added.
        int index = 1;
        float bitrate = float.Parse(sVOIni.INIKEY_MIPI_DATA_RATE);
        foreach (var item in vCLKMList)
        {
            // The label shows three decimals, so a bitrate of 891 reads "891.000 Mbps".
            Mipi_rate_list.Add(new combo_Format_rate(index, item.Bitrate.ToString("F3") + " Mbps", item));
            // Exact float equality, so the stored rate must parse to the very same value as an
            // item's Bitrate. If several items match, the last one stays selected.
            if (bitrate == item.Bitrate)
            {
                SelectedMipi_rate = Mipi_rate_list[index];
            }
            index++;
        }

        // With no picture width but a DEPP value present, the width is taken as twice that value.
        // For example, DEPP "960" gives "1920".
        if ("" == sVOIni.INIKEY_PICWIDTH && null != sVOIni.INIKEY_DEPP)
        {
            InputValidWidth = (int.Parse(sVOIni.INIKEY_DEPP) * 2).ToString();
        }
        else
        {
            InputValidWidth = sVOIni.INIKEY_PICWIDTH;
        }
        // Each assignment runs the matching OnInput...Changed handler, which copies a parsable
        // value into VideoViewValues. VideoViewUpdate is still gated off at this point.
        InputValidHeight = sVOIni.INIKEY_PICHEIGHT;
        InputSyncTop = sVOIni.INIKEY_VSYNC;
        InputSyncLeft = sVOIni.INIKEY_HSYNC;
        InputPorchTop = sVOIni.INIKEY_VBP;
        InputPorchButtom = sVOIni.INIKEY_VFP;
        InputPorchLeft = sVOIni.INIKEY_HBP;
        InputPorchRight = sVOIni.INIKEY_HFP;
        InputTargetFPS = sVOIni.INIKEY_TARGET_FPS;

        // Status is set only after all Input fields are assigned. Until then it stays INITIALIZING, so the
        // change handlers firing during loading do not start a background calculation; one update
        // runs at the end.
        Status = Status.STANDBY;
        // One recalculation over all the loaded values, now that Status allows it.
        VideoViewUpdate();
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// The sort is started only from INITIALIZING and moves to STANDBY, then FINALIZING when done, so it
    /// runs at most once.
    /// </summary>
    private void AsyncIniSort()
    {
        if (SortStatus == Status.INITIALIZING)
        {
            SortStatus = Status.STANDBY;
            _ = AsyncIniSortTask();
        }
    }
    /// <summary>
    /// Runs SortIni on the thread pool. The caller discards the task, so AsyncIniSort returns
    /// before the sort finishes, and SortStatus is changed from the background thread.
    /// </summary>
    private async Task AsyncIniSortTask()
    {
        await Task.Run(() =>
        {
            Debug.WriteLine("Start EasyTiming SortIni");

            // Must call sort ini first.
            MainWindow.iniFileHandler.SortIni();

            SortStatus = Status.FINALIZING;
        });
    }

    private async Task VideoViewUpdateTask()
    {
        await Task.Run(() =>
        {
            // If a run is already marked CALCURATING, this waits once for 300 ms and then goes
            // ahead either way.
            if (Status == Status.CALCURATING)
            {
                Thread.Sleep(300);
                Debug.WriteLine("Active List sleeping");
            }

            Status = Status.CALCURATING;
            // Refreshes the preview properties from VideoViewValues before the timing is built
            // from the same values.
            VideoViewLayoutUpdate();

            // Id 0 is the Auto Generate entry, which has no VCLKM item. Its constructor takes no
            // bitrate, while any other entry passes its item's Bitrate as the first argument.
            if (0 == SelectedMipi_rate.Id)
            {
                NvVideoTiming = new PLL_Editor.Model.NvVideoTiming(VideoViewValues.ValidWidth,
                                                                   VideoViewValues.ValidHeight,
                                                                   TargetFPS,
                                                                   SelectedPixelFormatValue.Id,
                                                                   SelectedLaneCountValue,
                                                                   VideoViewValues.VSync,
                                                                   VideoViewValues.HSync,
                                                                   VideoViewValues.VBackPorch,
                                                                   VideoViewValues.VFrontPorch,
                                                                   VideoViewValues.HBackPorch,
                                                                   VideoViewValues.HFrontPorch);
            }
            else
            {
                NvVideoTiming = new PLL_Editor.Model.NvVideoTiming(SelectedMipi_rate.VCLKM.Bitrate,
                                                                   VideoViewValues.ValidWidth,
                                                                   VideoViewValues.ValidHeight,
                                                                   TargetFPS,
                                                                   SelectedPixelFormatValue.Id,
                                                                   SelectedLaneCountValue,
                                                                   VideoViewValues.VSync,
                                                                   VideoViewValues.HSync,
                                                                   VideoViewValues.VBackPorch,
                                                                   VideoViewValues.VFrontPorch,
                                                                   VideoViewValues.HBackPorch,
                                                                   VideoViewValues.HFrontPorch);
            }

            // Returns to STANDBY so that later calls do not take the 300 ms wait.
            Status = Status.STANDBY;
        });
    }

    private void VideoViewLayoutUpdate()
    {
        // With origin 1 and zoomfactor 1.0, tmp equals VideoViewValues truncated to int. These two
        // values are the place to scale the preview.
        int origin = 1;

        double zoomfactor = 1.0;
        VideoView tmp = new VideoView((int)(VideoViewValues.ValidWidth * zoomfactor/origin), (int)(VideoViewValues.ValidHeight * zoomfactor / origin),
            (int)(VideoViewValues.VBackPorch * zoomfactor / origin), (int)(VideoViewValues.VFrontPorch * zoomfactor / origin),
            (int)(VideoViewValues.HBackPorch * zoomfactor / origin), (int)(VideoViewValues.HFrontPorch * zoomfactor / origin),
            (int)(VideoViewValues.VSync * zoomfactor / origin), (int)(VideoViewValues.HSync * zoomfactor / origin)
        );
        
        // Totals include the sync. With the defaults, PixelWidth is 300+50+640+50 = 1040 and
        // LineHeight is 300+50+480+50 = 880, while PorchWidth and PorchHeight leave out the sync
        // (740 and 580).
        PixelWidth = tmp.HSync + tmp.HBackPorch + tmp.ValidWidth + tmp.HFrontPorch;
        LineHeight = tmp.VSync + tmp.VBackPorch + tmp.ValidHeight + tmp.VFrontPorch;
        PorchWidth = tmp.HBackPorch + tmp.ValidWidth + tmp.HFrontPorch;
        PorchHeight = tmp.VBackPorch + tmp.ValidHeight + tmp.VFrontPorch;
        // Thickness takes left, top, right, bottom, so the back porches form the left and top
        // margins and the front porches form the right and bottom. SyncMargin then offsets the
        // porch area by the sync sizes.
        PorchMargin = new Thickness(tmp.HBackPorch, tmp.VBackPorch, tmp.HFrontPorch, tmp.VFrontPorch);
        SyncMargin = new Thickness(tmp.HSync, tmp.VSync, 0, 0);

        SyncLeft = tmp.HSync;
        SyncTop = tmp.VSync;

        PorchRight = tmp.HFrontPorch;
        PorchLeft = tmp.HBackPorch;
        PorchButtom = tmp.VFrontPorch;
        PorchTop = tmp.VBackPorch;

        ValidWidth = tmp.ValidWidth;
        ValidHeight = tmp.ValidHeight;
    }
    /// <summary>
    /// Calculation is skipped while Status is INITIALIZING, which covers the constructor before loading
    /// finishes.
    /// </summary>
    private void VideoViewUpdate()
    {
        if (Status != Status.INITIALIZING)
        {
            // The task is not awaited, so the caller returns before the layout and NvVideoTiming
            // are rebuilt.
            _ = VideoViewUpdateTask();
        }
    }
    #endregion



    #region ViewModel Button Command.
    [RelayCommand]
    public void SaveButton()
    {
        // Marks FINALIZING first, then copies the last built NvVideoTiming and the geometry into
        // the ini handler. Writing must come after that copy.
        Status = Status.FINALIZING;

        /*
         Using ini file handler,
         set from nv videotiming.
         and save it.
         after this, close the window.
        */
        MainWindow.iniFileHandler.SetFromNvVideoTiming(NvVideoTiming, VideoViewValues);

        MainWindow.iniFileHandler.WriteSVOIniKey();

        MainWindow.mainWindow.Close();
    }

    [RelayCommand]
    public void ExitButton()
    {
        MainWindow.mainWindow.Close();
    }

    [RelayCommand]
    void AddItemValidWidth(object args)
    {
        // -1 means the text did not parse. Clearing the input then triggers
        // OnInputValidWidthChanged, which ignores an empty string, so VideoViewValues keeps its
        // previous width.
        var data = GetCorrectNumeric(args.ToString());

        if (-1 != data)
            VideoViewValues.ValidWidth = data;
        else
            InputValidWidth = "";
        // Runs whether or not the value changed, so leaving the field always refreshes the timing.
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemValidHeight(object args)
    {
        var data = GetCorrectNumeric(args.ToString());

        if (-1 != data)
            VideoViewValues.ValidHeight = data;
        else
            InputValidHeight = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemSyncTop(object args)
    {
        // Same parse-or-clear rule as AddItemValidWidth, writing the vertical sync.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.VSync = data;
        else
            InputSyncTop = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemSyncLeft(object args)
    {
        // Same rule, writing the horizontal sync.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.HSync = data;
        else
            InputSyncLeft = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemPorchTop(object args)
    {
        // Same rule. The top porch is the vertical back porch.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.VBackPorch = data;
        else
            InputPorchTop = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemPorchButtom(object args)
    {
        // Same rule. The bottom porch is the vertical front porch.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.VFrontPorch = data;
        else
            InputPorchButtom = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemPorchLeft(object args)
    {
        // Same rule. The left porch is the horizontal back porch.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.HBackPorch = data;
        else
            InputPorchLeft = "";
        VideoViewUpdate();
    }
    [RelayCommand]
    void AddItemPorchRight(object args)
    {
        // Same rule. The right porch is the horizontal front porch.
        var data = GetCorrectNumeric(args.ToString());
        if (-1 != data)
            VideoViewValues.HFrontPorch = data;
        else
            InputPorchRight = "";
        VideoViewUpdate();
    }
    /// <summary>
    /// Returns the parsed int, or -1 for null or unparsable text. A literal "-1" therefore looks
    /// the same as invalid input to the AddItem callers, and text such as "12.5" fails to parse.
    /// </summary>
    int GetCorrectNumeric(string item)
    {
        int value;
        if (item != null)
        {
            if (true == Int32.TryParse(item, out value))
            {
                return value;
            }
        }
        return -1;
    }
    /// <summary>
    /// Same test as GetCorrectNumeric but only reports success. The change handlers use it so that
    /// a typed -1 is still accepted.
    /// </summary>
    bool IsCorrectNumericUnsafe(string item)
    {
        int value;
        if (item != null)
        {
            if (true == Int32.TryParse(item, out value))
            {
                return true;
            }
        }
        return false;
    }
    bool IsCorrectFloatUnsafe(string item)
    {
        float value;
        if (item != null)
        {
            if (true == float.TryParse(item, out value))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Float counterpart of GetCorrectNumeric, with -1 as the failure value. For example, "59.94"
    /// returns 59.94.
    /// </summary>
    float GetCorrectFloat(string item)
    {
        float value;
        if (item != null)
        {
            if (true == float.TryParse(item, out value))
            {
                return value;
            }
        }
        return -1;
    }
    #endregion

    #region ViewModel Button Text Changed Command
    [RelayCommand]
    partial void OnInputValidWidthChanged(string value)
    {
        // Fires on every set, including from the constructor and from the AddItem commands. Text
        // that does not parse leaves VideoViewValues and the timing as they were.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.ValidWidth = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputValidHeightChanged(string value)
    {
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.ValidHeight = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputSyncTopChanged(string value)
    {
        // Same rule as the width handler, writing the vertical sync.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.VSync = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputSyncLeftChanged(string value)
    {
        // Same rule, writing the horizontal sync.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.HSync = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputPorchTopChanged(string value)
    {
        // Same rule, writing the vertical back porch.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.VBackPorch = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputPorchButtomChanged(string value)
    {
        // Same rule, writing the vertical front porch.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.VFrontPorch = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputPorchLeftChanged(string value)
    {
        // Same rule, writing the horizontal back porch.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.HBackPorch = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputPorchRightChanged(string value)
    {
        // Same rule, writing the horizontal front porch.
        if (true == IsCorrectNumericUnsafe(value))
        {
            VideoViewValues.HFrontPorch = GetCorrectNumeric(value);
            VideoViewUpdate();
        }
    }
    [RelayCommand]
    partial void OnInputTargetFPSChanged(string value)
    {
        // Accepts fractional rates such as "59.94", which the integer handlers would reject.
        if (true == IsCorrectFloatUnsafe(value))
        {
            TargetFPS = GetCorrectFloat(value);
            VideoViewUpdate();
        }
    }
    #endregion

    #region ViewModel Combo box item changed
    [RelayCommand]
    partial void OnSelectedMipi_rateChanged(combo_Format_rate value)
    {
        // A new bitrate entry can switch NvVideoTiming between the auto-generate and fixed-bitrate
        // constructors.
        VideoViewUpdate();
    }
    [RelayCommand]
    partial void OnSelectedPixelFormatValueChanged(combo_Format value)
    {
        // The format Id is passed to NvVideoTiming, so the timing is rebuilt.
        VideoViewUpdate();
    }
    [RelayCommand]
    partial void OnSelectedLaneCountValueChanged(int value)
    {
        // The lane count is passed to NvVideoTiming, so the timing is rebuilt.
        VideoViewUpdate();
    }
    #endregion
} // EasyTimingGenViewModel
