/*
 * Runs the VCLKM divider search for a target frequency and keeps the achieved frequency truncated
 * to three decimals, plus Bitrate at eight times that, under a new Guid. The other constructors
 * derive Bitrate from the given frequency and store the values unchecked.
 */
using System;

namespace PLL_Editor.Model
{
    public class VCLKMItem
    {
        public VCLKMItem(double targetFrequency)
        {
            this.ID = Guid.NewGuid();
            this.PLLValues = new PLLValues(targetFrequency, DATATYPE.VCLKM);
            
            float rate = this.PLLValues.CalcurateFrequency(this.PLLValues, DATATYPE.VCLKM);

            
            this.Frequency = Math.Floor((rate * 1000)) / 1000;
            // With all-zero values from a failed search the computed rate is 0/0, so Frequency and
            // Bitrate both become NaN.
            this.Bitrate = Math.Floor((rate * 1000)) / 1000 * 8;
        }

        public VCLKMItem(double frequency, PLLValues pLLValues)
        {
            this.ID = Guid.NewGuid();
            this.Frequency = frequency;
            this.Bitrate = frequency * 8;
            this.PLLValues = pLLValues;
        }

        public VCLKMItem(Guid id, double frequency, PLLValues pLLValues)
        {
            this.ID = id;
            this.Frequency = frequency;
            this.Bitrate = frequency * 8;
            this.PLLValues = pLLValues;
        }

        public Guid ID { get; set; }

        public double Frequency { get; set; }
        public double Bitrate { get; set; }

        public PLLValues PLLValues { get; set; }
    }
}
