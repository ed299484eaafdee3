/*
 * Checks that NvVideoTiming turns a picture size, frame rate, pixel format, lane count, syncs and
 * porches into sync positions, a transmit clock and a reached frame rate. It also checks that
 * IniFileHandler saves that timing so a fresh handler reads the same keys back. xUnit builds a new
 * instance for each test, so each test gets its own temporary file, which Dispose deletes.
 */
using PLL_Editor.Model;
using Xunit;

namespace PLL_Setting.Tests
{
    /// <summary>
    /// The Easy Timing Gen page: NvVideoTiming from its inputs, and Save into the .svo file.
    /// </summary>
    public class EasyTimingGenTests : IDisposable
    {
        private readonly string path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void SaveWritesTheTimingThePageReadsBack()
        {
            // The example in NvVideoTiming's comments, with the rate left to "Auto Generate".
            VideoView view = new(1000, 500, 10, 8, 20, 30, 2, 10);
            // VideoView takes width, height, VBP, VFP, HBP, HFP, VSync and HSync in that order, as
            // the values read back below show, while NvVideoTiming takes the syncs before the
            // porches.
            NvVideoTiming timing = new(view.ValidWidth, view.ValidHeight, 60, 0, 4, view.VSync, view.HSync,
                                       view.VBackPorch, view.VFrontPorch, view.HBackPorch, view.HFrontPorch);
            // VSSP is 1000 + 10 + 20 + 30 = 1060, the width plus HSync and both horizontal
            // porches, and VSSP + VSPP = 275600 is the count the clock and rate checks below are
            // built on.
            Assert.Equal((1060, 274540), (timing.VSSP, timing.VSPP));
            // 275600 * 60 * 8 / 1e6 = 132.288.
            Assert.Equal(132.288, timing.TMP_CALCULATED_TX_CLOCK_FREQ, 9);
            Assert.Equal(timing.GenPLL.Frequency * 8, timing.CLOCK_FREQ);
            Assert.Equal(60, timing.TMP_CALCULATED_FPS, 3);

            IniFileHandler handler = new(path);
            handler.SetFromNvVideoTiming(timing, view);
            handler.WriteSVOIniKey();

            // Read back as the page's constructor parses it.
            SVOIni saved = new IniFileHandler(path).SVOIni;
            Assert.Equal(("1000", "500", "2", "10", "10", "8", "20", "30"),
                         (saved.INIKEY_PICWIDTH, saved.INIKEY_PICHEIGHT, saved.INIKEY_VSYNC, saved.INIKEY_HSYNC,
                          saved.INIKEY_VBP, saved.INIKEY_VFP, saved.INIKEY_HBP, saved.INIKEY_HFP));
            // Numbers are parsed rather than compared as text, so the test does not hang on how
            // the file formats them.
            Assert.Equal(60, float.Parse(saved.INIKEY_TARGET_FPS!));
            Assert.Equal(0, (int)float.Parse(saved.INIKEY_MIPI_PIXEL_FORMAT!));
            Assert.Equal(4, (int)float.Parse(saved.INIKEY_MIPI_LANECOUNT!));
            Assert.Equal((float)timing.CLOCK_FREQ, float.Parse(saved.INIKEY_MIPI_DATA_RATE!));
            Assert.Equal(($"{timing.VSSP}", $"{timing.VSPP}", $"{timing.DESP}", $"{timing.DEIP}"),
                         (saved.INIKEY_VSSP, saved.INIKEY_VSPP, saved.INIKEY_DESP, saved.INIKEY_DEIP));
        }

        [Fact]
        public void ARateFromTheListIsUsedWithoutASearch()
        {
            NvVideoTiming timing = new(1188, 1000, 500, 60, 0, 4, 2, 10, 10, 8, 20, 30);
            Assert.Null(timing.GenPLL);
            Assert.Equal(1188, timing.CLOCK_FREQ);
            // The given rate yields 1188 / 8 * 1e6 / 275600, about 538.8 fps rather than the 60
            // asked for, so a listed rate is kept as is and not fitted to the frame rate.
            Assert.Equal(1188 / 8.0 * 1e6 / (1060 + 274540), timing.TMP_CALCULATED_FPS, 9);
        }

        [Fact]
        public void ThreeLanesStretchTheWholeLine()
        {
            // Sync, porches and width all take 4 / 3 characters a pixel: 1060 * 4 / 3 = 1413.33.
            NvVideoTiming timing = new(1188, 1000, 500, 60, 0, 3, 2, 10, 10, 8, 20, 30);
            Assert.Equal(1413, timing.VSSP);
        }

        [Fact]
        public void ATransmitClockOf16OrLessGivesNaN()
        {
            // At 7 fps the example's transmit clock is 275600 * 7 * 8 / 1e6 = 15.43.
            NvVideoTiming timing = new(1000, 500, 7, 0, 4, 2, 10, 10, 8, 20, 30);
            // 15.43 is at or below 16, so GenPLL stays null and both the clock and the frame rate
            // come out as NaN.
            Assert.Null(timing.GenPLL);
            Assert.True(double.IsNaN(timing.CLOCK_FREQ));
            Assert.True(double.IsNaN(timing.TMP_CALCULATED_FPS));
        }
    }
}
