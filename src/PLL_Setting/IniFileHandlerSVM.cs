using IniParser.Model;
using PLL_Editor.Model;

namespace PLL_Setting
{
    /// <summary>
    /// Reads and writes the VCLKM and VCLK settings of SVMctl.ini, section [SVMctl], with the INI
    /// handling of IniFileHandler.
    /// </summary>
    public class IniFileHandlerSVM
    {
        private readonly string filePath;
        private readonly IniData iniData;

        public IniFileHandlerSVM(string filePath)
        {
            this.filePath = filePath;
            this.iniData = IniFileHandler.ReadIni(filePath);
            IniFileHandler.ReadKeys(IniFileHandler.GetSection(iniData, Constants.SVM_INI_SESSION_NAME), typeof(IniConstantsSVM), SVMIni, "INIKEY_");
        }

        public SVMIni SVMIni { get; } = new();

        /// <summary>
        /// Writes SVMIni's keys under [SVMctl], creating the file when it is missing. Keys left
        /// null and everything else in the file stay as they are.
        /// </summary>
        public void WriteSVMIniKey()
        {
            IniFileHandler.WriteKeys(IniFileHandler.GetSection(iniData, Constants.SVM_INI_SESSION_NAME), typeof(IniConstantsSVM), SVMIni, "INIKEY_");
            IniFileHandler.WriteIni(filePath, iniData);
        }
    }

    /// <summary>
    /// SVMctl.ini's values, one property per IniConstantsSVM key; null when the key is absent.
    /// </summary>
    public class SVMIni
    {
        public string? INIKEY_VCLKM0 { get; set; }
        public string? INIKEY_VCLKM0_VAL { get; set; }
        public string? INIKEY_VCLK0 { get; set; }
        public string? INIKEY_VCLK0_VAL { get; set; }
    }
}
