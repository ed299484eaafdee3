using PLL_Editor.Model;
using Xunit;

namespace PLL_Setting.Tests
{
    /// <summary>
    /// The command-line mode of App.xaml.cs, which writes SVMctl.ini through IniFileHandlerSVM.
    /// </summary>
    public class CommandLineTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");

        public void Dispose()
        {
            File.Delete(path);
        }

        [Fact]
        public void VCLKMThenVCLKRunsLeaveBothInSVMctlIni()
        {
            // "PLL_Setting 0 150" on a missing file, as App.xaml.cs runs it.
            IniFileHandlerSVM first = new(path);
            VCLKMItem vclkm = new(150);
            first.SVMIni.INIKEY_VCLKM0 = $"{vclkm.Frequency}";
            first.SVMIni.INIKEY_VCLKM0_VAL = $"{vclkm.PLLValues.A}, {vclkm.PLLValues.B}, {vclkm.PLLValues.C}, {vclkm.PLLValues.D}, {vclkm.PLLValues.E}";
            first.WriteSVMIniKey();

            // Then "PLL_Setting 1 100".
            IniFileHandlerSVM second = new(path);
            VCLKItem vclk = new(100);
            second.SVMIni.INIKEY_VCLK0 = $"{vclk.Frequency}";
            second.SVMIni.INIKEY_VCLK0_VAL = $"{vclk.PLLValues.A}, {vclk.PLLValues.B}, {vclk.PLLValues.C}, {vclk.PLLValues.D}, {vclk.PLLValues.E}";
            second.WriteSVMIniKey();

            SVMIni saved = new IniFileHandlerSVM(path).SVMIni;
            Assert.StartsWith("[SVMctl]", File.ReadAllText(path));
            Assert.Equal(("150", "240, 16, 16, 32, 1"), (saved.INIKEY_VCLKM0, saved.INIKEY_VCLKM0_VAL));
            Assert.Equal(("100", "23, 1, 1, 5, 1"), (saved.INIKEY_VCLK0, saved.INIKEY_VCLK0_VAL));
        }

        [Fact]
        public void AFrequencyNotMetExactlyGivesTheOneReached()
        {
            // App.xaml.cs prints NG and stores this frequency, not the one asked for.
            Assert.Equal(133.328, new VCLKItem(133.333).Frequency);
        }
    }
}
