/*
 * Holds an id, a name and a VCLKMItem, each settable after construction.
 */
namespace PLL_Setting
{
    public class combo_Format_rate(int id, string name, PLL_Editor.Model.VCLKMItem vCLKM)
    {
        public int Id { get; set; } = id;
        public string Name { get; set; } = name;
        public PLL_Editor.Model.VCLKMItem VCLKM { get; set; } = vCLKM;
    }
}
