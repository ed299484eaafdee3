/*
 * Holds the compile-time limits and file settings shared by the editor's pages: inclusive
 * frequency ranges per clock kind, two source frequencies, and the paths and section names of two
 * settings files. The VCLK limits are what VCLKPageViewModel checks typed values against and
 * exposes for binding.
 */
namespace PLL_Editor.Model
{
    internal static class Constants
    {
        public const int MAXIMAM_FREQENCY_VCLKM = 1200;
        public const int MINIMAM_FREQENCY_VCLKM = 1;
        public const int MAXIMAM_FREQENCY_VCLK = 200;
        public const int MINIMAM_FREQENCY_VCLK = 80;
        public const int MAXIMAM_FREQENCY_TXCLK = 1200;
        public const int MINIMAM_FREQENCY_TXCLK = 200;
        public const float sourceFreq_spartan = 25.00F;
        public const float sourceFreq_artix  = 20.00F;
        public const string INI_FILE_PATH = @"./SVOgenerator.svo";
        public const string SVM_INI_FILE_PATH = @"./SVMctl.ini";
        public const string INI_SESSION_NAME = @"SVOGenerator";
        public const string SVM_INI_SESSION_NAME = @"SVMctl";
    }
    internal static class IniConstantsSVM
    {
        public const string VCLKM0 = @"VCLKM0";
        public const string VCLKM0_VAL = @"VCLKM0_VAL";
        public const string VCLK0 = @"VCLK0";
        public const string VCLK0_VAL = @"VCLK0_VAL";

    }

    /// <summary>
    /// A separate DATATYPE with other members exists in PLL_Setting; code in that namespace
    /// resolves to that one, not this one.
    /// </summary>
    public enum DATATYPE
    {
        VCLKM,
        VCLK,
        TXCLK,
        VCLKMU
    };
}
