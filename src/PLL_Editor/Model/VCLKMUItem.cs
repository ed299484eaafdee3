/*
 * Holds one VCLKMU entry: an ID, a frequency, a bitrate set to eight times that frequency, and its
 * PLL values. One constructor derives everything from a target frequency, while the others take a
 * frequency and PLL values as given, optionally reusing an existing ID.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PLL_Editor.Model
{
    public class VCLKMUItem
    {
        public VCLKMUItem(double targetFrequency)
        {
            ID = Guid.NewGuid();
            PLLValues = new PLLValues(targetFrequency, DATATYPE.VCLKMU);
            // 演算した後に1000 bps単位になるように調整
            float tmp = PLLValues.CalcurateFrequency(PLLValues, DATATYPE.VCLKMU);
            // The computed frequency is floored to three decimals, so 148.5006 becomes 148.5 with
            // Bitrate 1188, and the result can fall below the requested target.
            Frequency = Math.Floor(tmp * 1000) / 1000;
            Bitrate = Math.Floor(tmp * 1000) / 1000 * 8;
        }

        public VCLKMUItem(double frequency, PLLValues pLLValues)
        {
            ID = Guid.NewGuid();
            Frequency = frequency;
            Bitrate = frequency * 8;
            PLLValues = pLLValues;
        }

        public VCLKMUItem(Guid id, double frequency, PLLValues pLLValues)
        {
            ID = id;
            Frequency = frequency;
            Bitrate = frequency * 8;
            PLLValues = pLLValues;
        }

        /// <summary>
        /// IDを設定します
        /// </summary>
        public Guid ID { set; get; }

        /// <summary>
        /// 周波数を設定します
        /// </summary>
        public double Frequency { set; get; }

        /// <summary>
        /// ビットレートを設定します
        /// </summary>
        public double Bitrate { set; get; }

        /// <summary>
        /// A値、B値、C値、D値、E値 および OSC周波数値を参照します
        /// </summary>
        public PLLValues PLLValues { set; get; }
    }
}
