namespace PLL_Editor.Model
{
    /// <summary>
    /// One PLL setting: the frequency reached, the divider values A to E that reach it and the
    /// clock they are for. Stored as given, without a search.
    /// </summary>
    public class PLL
    {
        public PLL(double frequency, PLLValues pLLValues, DATATYPE type)
        {
            this.Frequency = frequency;
            this.PLLValues = pLLValues;
            this.Type = type;
        }

        public double Frequency { get; set; }

        public PLLValues PLLValues { get; set; }

        public DATATYPE Type { get; set; }
    }
}
