/*
 * Exercises IniFileHandler's item lists the way the frequency pages use them, adding, reading
 * back, removing and sorting items in a temporary .svo file. After each change the test opens a
 * new IniFileHandler on the same path, so the assertions check what reached the file rather than
 * the handler's own copy. The constructor seeds the file and Dispose deletes it, and xUnit makes a
 * new instance per test, so no test sees another's items.
 */
using PLL_Editor.Model;
using Xunit;

namespace PLL_Setting.Tests
{
    /// <summary>
    /// The frequency list pages, through IniFileHandler as their view models call it, on a
    /// temporary .svo file.
    /// </summary>
    public class SettingsFileTests : IDisposable
    {
        private readonly string path = Path.GetTempFileName();

        public SettingsFileTests()
        {
            // The MIPIPixelFormat key and the [Other] section are checked after a delete, to show
            // that a rewrite keeps the keys and sections the lists do not own.
            File.WriteAllText(path, "[SVOGenerator]\nMIPIPixelFormat = 0\n\n[Other]\nKeep = 1\n");
        }

        public void Dispose()
        {
            File.Delete(path);
        }

        /// <summary>
        /// PLLValues are compared as a tuple of their five fields, which compares by value.
        /// </summary>
        private static (int, int, int, int, int) Values(PLLValues v)
        {
            return (v.A, v.B, v.C, v.D, v.E);
        }

        [Fact]
        public void VCLKMAndVCLKMSVSPagesAddAndDeleteItems()
        {
            IniFileHandler handler = new(path);
            // The VCLKM page adds 150; the VCLKM SVS page adds 1188, searched at an eighth.
            VCLKMItem vclkm = new(150);
            // 1188 / 8.0 = 148.5 is the frequency saved, and Bitrate reads back as 148.5 * 8 =
            // 1188.
            VCLKMItem svs = new(1188 / 8.0);
            handler.AddItem(vclkm);
            handler.AddItem(svs);

            List<VCLKMItem> saved = new IniFileHandler(path).GetVCLKMList();
            Assert.Equal(new[] { 150, 148.5 }, saved.Select(i => i.Frequency));
            Assert.Equal(1188, saved[1].Bitrate);
            Assert.Equal(Values(vclkm.PLLValues), Values(saved[0].PLLValues));
            Assert.Equal(Values(svs.PLLValues), Values(saved[1].PLLValues));

            // A page opened later lists both and deletes the first.
            handler.RemoveItem(handler.GetVCLKMList()[0]);
            // The removal went through an item taken from a fresh GetVCLKMList, not the object
            // first added, and a new handler then lists only 148.5.
            IniFileHandler reopened = new(path);
            Assert.Equal(new[] { 148.5 }, reopened.GetVCLKMList().Select(i => i.Frequency));
            Assert.Equal("0", reopened.SVOIni.INIKEY_MIPI_PIXEL_FORMAT);
            Assert.Contains("[Other]\nKeep = 1", File.ReadAllText(path).ReplaceLineEndings("\n"));
        }

        [Fact]
        public void VCLKPageAddsAndDeletesItemsStoredOneLessThanUsed()
        {
            IniFileHandler handler = new(path);
            handler.AddItem(new VCLKItem(100));
            handler.AddItem(new VCLKItem(125));

            List<VCLKItem> saved = new IniFileHandler(path).GetVCLKList();
            Assert.Equal(new[] { 100.0, 125 }, saved.Select(i => i.Frequency));
            foreach (VCLKItem item in saved)
            {
                // Each saved frequency must come back unchanged when it is recomputed from its
                // stored PLL values as a VCLK.
                Assert.Equal(item.Frequency, item.PLLValues.CalcurateFrequency(item.PLLValues, DATATYPE.VCLK));
            }

            // Index 1 is 125, since the list kept insertion order before any sort.
            handler.RemoveItem(handler.GetVCLKList()[1]);
            Assert.Equal(new[] { 100.0 }, new IniFileHandler(path).GetVCLKList().Select(i => i.Frequency));
        }

        [Fact]
        public void TXCLKPageAddsAndDeletesItems()
        {
            IniFileHandler handler = new(path);
            TXCLKItem item = new(300);
            handler.AddItem(item);

            TXCLKItem saved = Assert.Single(new IniFileHandler(path).GetTXCLKList());
            Assert.Equal(300, saved.Frequency);
            Assert.Equal(Values(item.PLLValues), Values(saved.PLLValues));

            handler.RemoveItem(handler.GetTXCLKList()[0]);
            Assert.Empty(new IniFileHandler(path).GetTXCLKList());
        }

        [Fact]
        public void SortIniOrdersEachListHighestFirst()
        {
            IniFileHandler handler = new(path);
            foreach (double frequency in new[] { 100, 150, 125 })
            {
                // Fixed all-zero PLL values are passed in, so only the frequencies, 100, 150 and
                // 125 and four times each for TXCLK, decide the order.
                handler.AddItem(new VCLKItem(frequency, new PLLValues(0, 0, 0, 0, 0)));
                handler.AddItem(new TXCLKItem(frequency * 4, new PLLValues(0, 0, 0, 0, 0)));
            }
            handler.SortIni();

            IniFileHandler reopened = new(path);
            Assert.Equal(new[] { 150.0, 125, 100 }, reopened.GetVCLKList().Select(i => i.Frequency));
            Assert.Equal(new[] { 600.0, 500, 400 }, reopened.GetTXCLKList().Select(i => i.Frequency));
        }
    }
}
