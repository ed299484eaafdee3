/*
 * Holds one integer Id paired with a Name, both set in the constructor.
 */
namespace PLL_Setting
{
    public class combo_Format
    {
        public combo_Format(int id, string name)
        {
            this.Id = id;
            this.Name = name;
        }


        public int Id { get; set; }
        public string Name { get; set; }
    }
}
