/*
 * Loads the settings file once into an IniData tree that every later write reuses, copies the
 * IniConstants keys into SVOIni by reflection, and parses the four clock lists into in-memory
 * tuples. AddItem, RemoveItem and SortIni change a list and then rewrite the whole file through
 * SaveLists. SetFromNvVideoTiming only fills SVOIni; nothing reaches the file until WriteSVOIniKey
 * copies SVOIni into the same IniData and saves. The static helpers are shared with
 * IniFileHandlerSVM.
 */
using System.IO;
using System.Text.RegularExpressions;
using IniParser.Model;
using IniParser.Parser;
using PLL_Editor.Model;

namespace PLL_Setting
{
    /// <summary>
    /// Reads and writes the .svo settings file, an INI file whose keys sit in the [SVOGenerator]
    /// section. Besides the SVOIni keys it keeps the VCLKM, VCLK, TXCLK and VCLKMU lists as
    /// numbered pairs, "VCLKM0 = 150" and "VCLKM0_VAL = A, B, C, D, E".
    /// </summary>
    public class IniFileHandler
    {
        /// <summary>
        /// The anchors and the required digits make this match only numbered list keys such as
        /// "VCLK12" or "VCLKM3_VAL". SaveLists uses it to drop every old list key, including
        /// numbers above the current count, so a removed item leaves no stale key behind.
        /// </summary>
        private static readonly Regex listKey = new(@"^(VCLKM|VCLK|TXCLK|VCLKMU)\d+(_VAL)?$");

        private readonly string filePath;
        private readonly IniData iniData;
        /// <summary>
        /// The dictionary keys double as the key prefixes in the file. Guids are never written out;
        /// each load assigns new ones, and they serve only to find an entry for removal.
        /// </summary>
        private readonly Dictionary<string, List<(Guid ID, double Frequency, PLLValues PLLValues)>> lists = new()
        {
            { "VCLKM", new() },
            { "VCLK", new() },
            { "TXCLK", new() },
            { "VCLKMU", new() },
        };

        public IniFileHandler(string filePath)
        {
            this.filePath = filePath;
            this.iniData = ReadIni(filePath);
            KeyDataCollection section = GetSection(iniData, Constants.INI_SESSION_NAME);
            ReadKeys(section, typeof(IniConstants), SVOIni, "");

            foreach ((string name, var list) in lists)
            {
                // Numbering must be contiguous from 0: if VCLK1 is missing, VCLK2 and later are
                // not loaded.
                for (int n = 0; section.ContainsKey(name + n); n++)
                {
                    // Each _VAL must hold at least five comma-separated integers; fewer throw
                    // IndexOutOfRangeException and a non-integer throws FormatException. Spaces
                    // after the commas are accepted, so the "A, B, C, D, E" form written by
                    // SaveLists reads back.
                    int[] v = section[name + n + "_VAL"].Split(',').Select(int.Parse).ToArray();
                    list.Add((Guid.NewGuid(), double.Parse(section[name + n]), new PLLValues(v[0], v[1], v[2], v[3], v[4])));
                }
            }
        }

        public SVOIni SVOIni { get; } = new();

        public List<VCLKMItem> GetVCLKMList()
        {
            // Each call builds a new list of new items from the stored tuples, so adding to or
            // removing from the returned list does not change the stored data; use AddItem and
            // RemoveItem instead.
            return lists["VCLKM"].ConvertAll(e => new VCLKMItem(e.ID, e.Frequency, e.PLLValues));
        }

        public List<VCLKItem> GetVCLKList()
        {
            return lists["VCLK"].ConvertAll(e => new VCLKItem(e.ID, e.Frequency, e.PLLValues));
        }

        public List<TXCLKItem> GetTXCLKList()
        {
            return lists["TXCLK"].ConvertAll(e => new TXCLKItem(e.ID, e.Frequency, e.PLLValues));
        }

        public List<VCLKMUItem> GetVCLKMUList()
        {
            return lists["VCLKMU"].ConvertAll(e => new VCLKMUItem(e.ID, e.Frequency, e.PLLValues));
        }

        public void AddItem(VCLKMItem item)
        {
            AddEntry("VCLKM", item.ID, item.Frequency, item.PLLValues);
        }

        public void AddItem(VCLKItem item)
        {
            AddEntry("VCLK", item.ID, item.Frequency, item.PLLValues);
        }

        public void AddItem(TXCLKItem item)
        {
            AddEntry("TXCLK", item.ID, item.Frequency, item.PLLValues);
        }

        public void AddItem(VCLKMUItem item)
        {
            AddEntry("VCLKMU", item.ID, item.Frequency, item.PLLValues);
        }

        public void RemoveItem(VCLKMItem item)
        {
            RemoveEntry("VCLKM", item.ID);
        }

        public void RemoveItem(VCLKItem item)
        {
            RemoveEntry("VCLK", item.ID);
        }

        public void RemoveItem(TXCLKItem item)
        {
            RemoveEntry("TXCLK", item.ID);
        }

        public void RemoveItem(VCLKMUItem item)
        {
            RemoveEntry("VCLKMU", item.ID);
        }

        /// <summary>
        /// Orders every list highest frequency first and saves the file.
        /// </summary>
        public void SortIni()
        {
            foreach (var list in lists.Values)
            {
                // The comparer takes its arguments in swapped order, so the sort is descending:
                // 150, 300, 75 becomes 300, 150, 75. Entries with equal frequencies may change
                // order.
                list.Sort((n, n1) => n1.Frequency.CompareTo(n.Frequency));
            }
            SaveLists();
        }

        /// <summary>
        /// Puts the Easy Timing Gen page's timing into SVOIni; WriteSVOIniKey saves it.
        /// </summary>
        public void SetFromNvVideoTiming(NvVideoTiming timing, VideoView view)
        {
            // Geometry comes from the view, while the register values below come from the computed
            // timing.
            SVOIni.INIKEY_PICWIDTH = $"{view.ValidWidth}";
            SVOIni.INIKEY_PICHEIGHT = $"{view.ValidHeight}";
            SVOIni.INIKEY_VSYNC = $"{view.VSync}";
            SVOIni.INIKEY_HSYNC = $"{view.HSync}";
            SVOIni.INIKEY_VBP = $"{view.VBackPorch}";
            SVOIni.INIKEY_VFP = $"{view.VFrontPorch}";
            SVOIni.INIKEY_HBP = $"{view.HBackPorch}";
            SVOIni.INIKEY_HFP = $"{view.HFrontPorch}";

            SVOIni.INIKEY_VSSP = $"{timing.VSSP}";
            SVOIni.INIKEY_HSSP = $"{timing.HSSP}";
            SVOIni.INIKEY_HSIP = $"{timing.HSIP}";
            SVOIni.INIKEY_HSPP = $"{timing.HSPP}";
            SVOIni.INIKEY_HSPR = $"{timing.HSPR}";
            SVOIni.INIKEY_DESP = $"{timing.DESP}";
            SVOIni.INIKEY_DEIP = $"{timing.DEIP}";
            SVOIni.INIKEY_VSPP = $"{timing.VSPP}";
            SVOIni.INIKEY_DEPP = $"{timing.DEPP}";
            SVOIni.INIKEY_DEPR = $"{timing.DEPR}";

            // The view model constructor reads these back with float.Parse and truncates them, so
            // they must stay plain numbers.
            SVOIni.INIKEY_MIPI_PIXEL_FORMAT = $"{timing.PIXEL_FORMAT}";
            SVOIni.INIKEY_MIPI_LANECOUNT = $"{timing.LANE_COUNT}";
            // The rate the registers were computed with.
            SVOIni.INIKEY_MIPI_DATA_RATE = $"{timing.CLOCK_FREQ}";
            SVOIni.INIKEY_MIPI_DATA_RATE_GENERATED = $"{timing.TMP_CALCULATED_TX_CLOCK_FREQ}";
            SVOIni.INIKEY_TARGET_FPS = $"{timing.TARGET_FPS}";
        }

        /// <summary>
        /// Writes SVOIni's keys into the file; the lists and every other key stay as they are.
        /// </summary>
        public void WriteSVOIniKey()
        {
            WriteKeys(GetSection(iniData, Constants.INI_SESSION_NAME), typeof(IniConstants), SVOIni, "");
            WriteIni(filePath, iniData);
        }

        private void AddEntry(string name, Guid id, double frequency, PLLValues values)
        {
            // There is no duplicate check. Adding the same ID twice stores two entries, and a
            // single RemoveItem then removes both.
            lists[name].Add((id, frequency, values));
            SaveLists();
        }

        private void RemoveEntry(string name, Guid id)
        {
            // An unknown ID removes nothing, but the file is still rewritten.
            lists[name].RemoveAll(e => e.ID == id);
            SaveLists();
        }

        /// <summary>
        /// Writes the lists after the section's other keys, numbered from 0 in list order.
        /// </summary>
        private void SaveLists()
        {
            KeyDataCollection section = GetSection(iniData, Constants.INI_SESSION_NAME);
            // ToList is required here: Where is lazy and would otherwise enumerate the section
            // after RemoveAllKeys has emptied it.
            List<KeyData> others = section.Where(k => !listKey.IsMatch(k.KeyName)).ToList();
            section.RemoveAllKeys();
            // Non-list keys are re-added in their original order, which places every list after
            // them.
            foreach (KeyData key in others)
            {
                section.AddKey(key);
            }
            foreach ((string name, var list) in lists)
            {
                for (int n = 0; n < list.Count; n++)
                {
                    PLLValues v = list[n].PLLValues;
                    // The frequency uses default formatting, so 150.5 is written as "150.5"; the
                    // constructor reads it back with double.Parse under the same culture.
                    section[name + n] = $"{list[n].Frequency}";
                    section[name + n + "_VAL"] = $"{v.A}, {v.B}, {v.C}, {v.D}, {v.E}";
                }
            }
            // Only iniData is written. SVOIni changes not yet applied by WriteSVOIniKey are not
            // part of this save.
            WriteIni(filePath, iniData);
        }

        /// <summary>
        /// A missing file reads as an empty one.
        /// </summary>
        internal static IniData ReadIni(string path)
        {
            // An empty string parses to empty data; GetSection then creates the section the first
            // time it is used.
            return new IniDataParser().Parse(File.Exists(path) ? File.ReadAllText(path) : "");
        }

        internal static void WriteIni(string path, IniData data)
        {
            File.WriteAllText(path, data.ToString());
        }

        internal static KeyDataCollection GetSection(IniData data, string name)
        {
            // The section is added before indexing so that data[name] has a section to return even
            // for a new or empty file.
            data.Sections.AddSection(name);
            return data[name];
        }

        /// <summary>
        /// Sets each property named prefix + a constant's name to the value of the key the constant
        /// holds, null when the key is absent.
        /// </summary>
        internal static void ReadKeys(KeyDataCollection section, Type constants, object target, string prefix)
        {
            foreach (var field in constants.GetFields())
            {
                // The property name is prefix plus the field name, so with "INIKEY_" the field
                // VCLKM0 maps to INIKEY_VCLKM0. A constant with no matching property fails with a
                // NullReferenceException at the null-forgiving operator.
                target.GetType().GetProperty(prefix + field.Name)!.SetValue(target, section[(string)field.GetValue(null)!]);
            }
        }

        /// <summary>
        /// The reverse of ReadKeys; a property left null leaves its key as it is.
        /// </summary>
        internal static void WriteKeys(KeyDataCollection section, Type constants, object source, string prefix)
        {
            foreach (var field in constants.GetFields())
            {
                // The type pattern skips null properties, so keys that were never loaded or set
                // keep their current value in the file.
                if (source.GetType().GetProperty(prefix + field.Name)!.GetValue(source) is string value)
                {
                    section[(string)field.GetValue(null)!] = value;
                }
            }
        }
    }

    /// <summary>
    /// The .svo file's values, one property per IniConstants key; null when the key is absent.
    /// </summary>
    public class SVOIni
    {
        public string? INIKEY_PICWIDTH { get; set; }
        public string? INIKEY_PICHEIGHT { get; set; }
        public string? INIKEY_MIPI_LANECOUNT { get; set; }
        public string? INIKEY_MIPI_DATA_RATE { get; set; }
        public string? INIKEY_MIPI_DATA_RATE_GENERATED { get; set; }
        public string? INIKEY_MIPI_PIXEL_FORMAT { get; set; }
        public string? INIKEY_VSSP { get; set; }
        public string? INIKEY_HSSP { get; set; }
        public string? INIKEY_HSIP { get; set; }
        public string? INIKEY_HSPP { get; set; }
        public string? INIKEY_HSPR { get; set; }
        public string? INIKEY_DESP { get; set; }
        public string? INIKEY_DEIP { get; set; }
        public string? INIKEY_VSPP { get; set; }
        public string? INIKEY_DEPP { get; set; }
        public string? INIKEY_DEPR { get; set; }
        public string? INIKEY_VFP { get; set; }
        public string? INIKEY_VBP { get; set; }
        public string? INIKEY_HFP { get; set; }
        public string? INIKEY_HBP { get; set; }
        public string? INIKEY_VSYNC { get; set; }
        public string? INIKEY_HSYNC { get; set; }
        public string? INIKEY_TARGET_FPS { get; set; }
    }
}
