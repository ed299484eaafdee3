/*
 * Holds fixed key strings in groups for picture size, MIPI settings, timing parameters, sync
 * values and a target frame rate, so every use refers to one shared spelling of each key.
 */
namespace PLL_Editor.Model
{
    /// <summary>
    /// Internal and static, so these constants are visible only inside this assembly and the class
    /// is never instantiated.
    /// </summary>
    internal static class IniConstants
    {
        /// <summary>
        /// The width and height keys follow no common naming pattern, so each must be matched
        /// exactly as written.
        /// </summary>
        public const string INIKEY_PICWIDTH = "ActualPicWidth";
        public const string INIKEY_PICHEIGHT = "PicHeight";

        public const string INIKEY_MIPI_LANECOUNT = "MIPILaneCount";
        public const string INIKEY_MIPI_DATA_RATE = "MIPIDataRate";
        /// <summary>
        /// This is a separate key from the plain data rate, so both entries can exist side by side.
        /// </summary>
        public const string INIKEY_MIPI_DATA_RATE_GENERATED = "MIPIDataRate_Generated";
        public const string INIKEY_MIPI_PIXEL_FORMAT = "MIPIPixelFormat";

        public const string INIKEY_VSSP = "VSSP";
        public const string INIKEY_HSSP = "HSSP";
        public const string INIKEY_HSIP = "HSIP";
        public const string INIKEY_HSPP = "HSPP";
        public const string INIKEY_HSPR = "HSPR";
        public const string INIKEY_DESP = "DESP";
        public const string INIKEY_DEIP = "DEIP";
        public const string INIKEY_VSPP = "VSPP";
        public const string INIKEY_DEPP = "DEPP";
        public const string INIKEY_DEPR = "DEPR";
        public const string INIKEY_VFP = "VFP";
        public const string INIKEY_VBP = "VBP";
        public const string INIKEY_HFP = "HFP";
        public const string INIKEY_HBP = "HBP";

        public const string INIKEY_VSYNC = "VSYNC";
        public const string INIKEY_HSYNC = "HSYNC";

        public const string INIKEY_TARGET_FPS = "TARGET_FPS";
    }
}
