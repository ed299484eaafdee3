/*
 * Runs the VCLK divider search for a target frequency and keeps the achieved frequency, recomputed
 * from the stored values and truncated to three decimals, under a new Guid. The other constructors
 * take the frequency and values as given.
 */
using System;

namespace PLL_Editor.Model
{
    public class VCLKItem
    {
        public VCLKItem(double targetFrequency)
        {
            this.ID = Guid.NewGuid();
            this.PLLValues = new PLLValues(targetFrequency, DATATYPE.VCLK);

            float rate = this.PLLValues.CalcurateFrequency(this.PLLValues, DATATYPE.VCLK);


            // Math.Floor truncates toward lower values; for example, 148.4996 becomes 148.499.
            Frequency = Math.Floor((rate * 1000)) / 1000;
        }

        public VCLKItem(double frequency, PLLValues pLLValues)
        {
            this.ID = Guid.NewGuid();
            this.Frequency = frequency;
            this.PLLValues = pLLValues;
        }

        public VCLKItem(Guid id, double frequency, PLLValues pLLValues)
        {
            this.ID = id;
            this.Frequency = frequency;
            this.PLLValues = pLLValues;
        }

        public Guid ID { get; set; }

        public double Frequency { get; set; }

        public PLLValues PLLValues { get; set; }
    }
}
