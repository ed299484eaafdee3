/*
 * Derives the timing fields VSSP through DEIP of a video mode from its active size, sync widths,
 * porches, pixel format and lane count, and ties the mode to a per-lane rate. CalculateVideoTiming
 * writes those fields. Before it overwrites them, it also sets CLOCK_FREQ and TMP_CALCULATED_FPS
 * from the VSSP and VSPP that were already there. For that reason the two rate constructors call
 * it twice: first with a zero rate to get the geometry, then with the real rate. One of them finds
 * the rate by building a VCLKMItem and a PLL from it, the other takes the rate as given, and the
 * remaining constructors only store values.
 */
namespace PLL_Editor.Model
{
    public class NvVideoTiming
    {
        /// <summary>
        /// パラメータを指定しない場合は0として初期化する
        /// </summary>
        public NvVideoTiming()
        {
            // TARGET_FPS, LANE_COUNT and the clock fields keep their default zero, and GenPLL
            // stays null.
            this.ACTIVE_WIDTH = 0;
            this.ACTIVE_HEIGHT = 0;
            this.VSSP = 0;
            this.VSPP = 0;
            this.HSSP = 0;
            this.HSIP = 0;
            this.HSPP = 0;
            this.HSPR = 0;
            this.DESP = 0;
            this.DEPP = 0;
            this.DEPR = 0;
            this.DEIP = 0;
            this.PIXEL_FORMAT = 0;
        }

        /// <summary>
        /// パラメータを指定する場合はこのコンストラクタを使用する
        /// </summary>
        public NvVideoTiming(int active_width, int active_height, float input_fps, int pixel_format, int lane_count, int vsync, int hsync, int vbp, int vfp, int hbp, int hfp)
        {
            this.ACTIVE_WIDTH = active_width;
            this.ACTIVE_HEIGHT = active_height;
            this.PIXEL_FORMAT = pixel_format;
            this.TARGET_FPS = input_fps;
            this.LANE_COUNT = lane_count;
            // This zero-rate pass exists for the geometry fields; the CLOCK_FREQ and
            // TMP_CALCULATED_FPS it sets are overwritten in both branches below.
            this.CalculateVideoTiming(active_width, active_height, 0, pixel_format, lane_count, vsync, hsync, vbp, vfp, hbp, hfp);
            // VSSP + VSPP is about half of the horizontal total times the line count. Example:
            // 1920x1080 with format 0 on 4 lanes, hsync/hbp/hfp 44/148/88 and vsync/vbp/vfp
            // 5/36/4, gives 5500 + 1232000 = 1237500. At 60 fps tvc_clock is 74.25 and the TX
            // clock is 594.
            double tvc_clock = (double)(VSSP + VSPP) * input_fps / 1000.0 / 1000.0;
            TMP_CALCULATED_TX_CLOCK_FREQ = tvc_clock * 8.0;

            // At or below 16 no divider search runs; both results become NaN and GenPLL stays
            // null.
            if (TMP_CALCULATED_TX_CLOCK_FREQ <= 16.0)
            {
                CLOCK_FREQ = double.NaN;
                TMP_CALCULATED_FPS = double.NaN;
                return;
            }

            // TX/8 is tvc_clock again (74.25 in the example); GenPLL.Frequency times 8 turns the
            // achieved clock back into a per-lane rate.
            VCLKMItem vclkm = new VCLKMItem(TMP_CALCULATED_TX_CLOCK_FREQ / 8.0);
            GenPLL = new(vclkm.Frequency, vclkm.PLLValues, DATATYPE.VCLKM);
            double mipi_rate = GenPLL.Frequency * 8.0;

            // A zero or NaN rate cannot give a usable frame rate, so both outputs are set to NaN
            // instead.
            if (mipi_rate == 0 || double.IsNaN(mipi_rate))
            {
                CLOCK_FREQ = double.NaN;
                TMP_CALCULATED_FPS = double.NaN;
            }
            else
            {
                // In this second pass the VSSP + VSPP left by the first pass are still in place
                // when TMP_CALCULATED_FPS is computed, and the geometry fields come out the same.
                this.CalculateVideoTiming(active_width, active_height, mipi_rate, pixel_format, lane_count, vsync, hsync, vbp, vfp, hbp, hfp);
            }
        }


        /// <summary>
        /// Same two-pass flow, but the per-lane rate comes straight from MIPIRate with no divider
        /// search, so GenPLL stays null; TMP_CALCULATED_TX_CLOCK_FREQ is still derived from the
        /// target fps.
        /// </summary>
        public NvVideoTiming(double MIPIRate, int active_width, int active_height, float input_fps, int pixel_format, int lane_count, int vsync, int hsync, int vbp, int vfp, int hbp, int hfp)
        {
            this.ACTIVE_WIDTH = active_width;
            this.ACTIVE_HEIGHT = active_height;
            this.PIXEL_FORMAT = pixel_format;
            this.LANE_COUNT = lane_count;
            this.TARGET_FPS = input_fps;
            this.CalculateVideoTiming(active_width, active_height, 0, pixel_format, lane_count, vsync, hsync, vbp, vfp, hbp, hfp);
            double tvc_clock = (double)(VSSP + VSPP) * input_fps / 1000.0 / 1000.0;
            TMP_CALCULATED_TX_CLOCK_FREQ = tvc_clock * 8.0;

            if (MIPIRate == 0 || double.IsNaN(MIPIRate))
            {
                CLOCK_FREQ = double.NaN;
                TMP_CALCULATED_FPS = double.NaN;
            }
            else
            {
                this.CalculateVideoTiming(active_width, active_height, MIPIRate, pixel_format, lane_count, vsync, hsync, vbp, vfp, hbp, hfp);
            }
        }
        /// <summary>
        /// Stores the timing fields as given with no derivation; TARGET_FPS, LANE_COUNT, the clock
        /// fields and GenPLL keep their defaults.
        /// </summary>
        public NvVideoTiming(int active_width, int active_height, int pixel_format, int vssp, int vspp, int hssp, int hsip, int hspp, int hspr, int desp, int depp, int depr, int deip)
        {
            this.ACTIVE_WIDTH = active_width;
            this.ACTIVE_HEIGHT = active_height;
            this.VSSP = vssp;
            this.VSPP = vspp;
            this.HSSP = hssp;
            this.HSIP = hsip;
            this.HSPP = hspp;
            this.HSPR = hspr;
            this.DESP = desp;
            this.DEPP = depp;
            this.DEPR = depr;
            this.DEIP = deip;
            this.PIXEL_FORMAT = pixel_format;
        }

        /// <summary>
        /// Scales the total pixel count by fps and by 24 for pixel_format 1 or by 8 otherwise, then
        /// divides by the lane count; it reads no fields of the object.
        /// </summary>
        public float GetMIPIRate(int totalPixel, int pixel_format, int lane_count, float fps)
        {
            if (pixel_format == 1)
            {
                return (totalPixel * fps * 3f * 8f) / lane_count;
            }
            else
            {
                return (totalPixel * fps * 1f * 8f) / lane_count / 1000 * 1000;
            }
        }

        /// <summary>
        /// Turns pixel counts into per-lane character counts and derives every timing field from
        /// them. The result is false when VSPP, HSIP or DEIP ends up zero or negative, yet all
        /// fields are written either way.
        /// </summary>
        public bool CalculateVideoTiming(int active_width, int active_height, double mipi_rate, int pixel_format, int lane_count, int vsync, int hsync, int vbp, int vfp, int hbp, int hfp)
        {
            //mipi rate : 1レーンあたり
            //clk : active width, active heightが与えられたときのドットクロック・ピクセルクロック

            double characterCount;
            double characterCountUnit;
            // With a zero lane count both counts are infinite.
            if (pixel_format == 1)
            {
                // Any format other than 1 takes the else branch. With 4 lanes, format 1 gives 1.5
                // and 0.5 and any other format gives 1 and 0, so in the second case
                // eachCharactorTotal_width is just hfp.
                characterCount = (double)6 / lane_count;
                characterCountUnit = characterCount - 1;
            }
            else
            {
                characterCount = (double)4 / lane_count;
                characterCountUnit = characterCount - 1;
            }
            double eachCharactorTotal_hsw = hsync * characterCount;
            double eachCharactorTotal_hbp = hbp * characterCount;
            double eachCharactorTotal_width = hfp * characterCount + active_width * characterCountUnit;
            // active_width is counted once here and again through characterCountUnit, so in total
            // each active pixel weighs characterCount. Example: 44 + 148 + 1920 + 88 = 2200 for
            // format 0 on 4 lanes.
            double eachCharactorTotal_hs = eachCharactorTotal_hsw + eachCharactorTotal_hbp + (double)active_width + eachCharactorTotal_width;

            double tvc_clock = mipi_rate / 8;
            // This uses VSSP + VSPP as they stand before this call updates them, so it depends on
            // an earlier pass. On a fresh object both are 0, and the result is NaN for a zero rate
            // or infinite otherwise.
            double hs_clock = tvc_clock * 1000.0 * 1000.0 / (VSSP + VSPP);

            CLOCK_FREQ = mipi_rate;
            TMP_CALCULATED_FPS = hs_clock;

            int totalVertical = vsync + vbp + vfp + active_height;

            // Each product is truncated to int and then halved with integer division, so an odd
            // product loses one.
            VSSP = (int)((eachCharactorTotal_hs * vsync)) / 2;
            VSPP = (int)((eachCharactorTotal_hs * (vbp + vfp + active_height))) / 2;

            HSSP = (int)(eachCharactorTotal_hsw) / 2;
            // Unlike the neighbouring lines, this divides in double before truncating.
            HSPP = (int)((eachCharactorTotal_hbp + active_width + eachCharactorTotal_width) / 2);
            // HSIP always equals HSSP, so the false return for HSIP <= 0 happens exactly when
            // hsync * characterCount is below 2.
            HSIP = HSSP;
            HSPR = totalVertical;

            // The start of active data is the vsync and vbp lines in full plus the hsync and hbp
            // part of the next line, halved.
            DESP = (int)(((vsync + vbp) * eachCharactorTotal_hs + (eachCharactorTotal_hsw + eachCharactorTotal_hbp))) / 2;
            DEPP = active_width / 2;
            DEIP = (int)(eachCharactorTotal_hsw + eachCharactorTotal_hbp + eachCharactorTotal_width) / 2;
            DEPR = active_height;


            if (VSPP <= 0 || HSIP <= 0 || DEIP <= 0) return false;
            else return true;

        }

        public int ACTIVE_WIDTH { get; set; }

        public int ACTIVE_HEIGHT { get; set; }

        public int VSSP { get; set; }
        public int VSPP { get; set; }
        public int HSSP { get; set; }
        public int HSIP { get; set; }
        public int HSPP { get; set; }
        public int HSPR { get; set; }
        public int DESP { get; set; }
        public int DEPP { get; set; }
        public int DEPR { get; set; }
        public int DEIP { get; set; }
        /// <summary>
        /// 0->RGB, 1->YCbCr422
        /// </summary>
        public int PIXEL_FORMAT { get; set; }
        public int LANE_COUNT { get; set; }
        public double CLOCK_FREQ { get; set; }
        public double TMP_CALCULATED_TX_CLOCK_FREQ { get; set; }
        public double TMP_CALCULATED_FPS { get; set; }
        public float TARGET_FPS { get; set; }

        public PLL GenPLL { get; set; }

    }
}
