/*
 * Runs the TXCLK divider search for a target frequency and keeps the achieved frequency, doubled
 * to undo the search's halving and truncated to three decimals, under a new Guid. The other
 * constructors store the frequency and values they are given without checking them.
 */
using System;

namespace PLL_Editor.Model
{
    public class TXCLKItem
    {
        public TXCLKItem(double targetFrequency)
        {
            this.ID = Guid.NewGuid();
            this.PLLValues = new PLLValues(targetFrequency, DATATYPE.TXCLK);

            float rate = this.PLLValues.CalcurateFrequency(this.PLLValues, DATATYPE.TXCLK) * 2;


            // Math.Floor truncates; for example, 593.9996 becomes 593.999.
            Frequency = Math.Floor((rate * 1000)) / 1000;
        }

        public TXCLKItem(double frequency, PLLValues pLLValues)
        {
            this.ID = Guid.NewGuid();
            this.Frequency = frequency;
            this.PLLValues = pLLValues;
        }

        public TXCLKItem(Guid id, double frequency, PLLValues pLLValues)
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
