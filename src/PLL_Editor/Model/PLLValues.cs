/*
 * Searches integer divider settings (CPM, mDiv, nDiv and an output divider) that bring a fixed
 * source clock to a requested frequency, with three variants chosen by DATATYPE. Each search lists
 * candidate output dividers, sweeps mDiv and nDiv, truncates the implied CPM to an integer and
 * keeps the combinations inside range limits such as 600 to 1200. It then keeps those whose
 * reproduced frequency lies within 0.05 of the target. The survivors are ordered by error, then
 * CPM, and the first one that passes the matching IsCheckRightValue method is written to A..E
 * through setValue; if none passes, A..E become all zero. The VCLK variant stores four of its
 * values minus one, the others store them as they are, and CalcurateFrequency undoes that
 * encoding.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PLL_Editor.Model
{
    public class PLLValues
    {
        public PLLValues(double frequency, DATATYPE type)
        {
            // Any other DATATYPE runs no search and leaves A..E at zero.
            switch (type)
            {
                case DATATYPE.VCLK:
                    this.GenerateVCLKValues(frequency);
                    break;
                case DATATYPE.VCLKM:
                    this.GenerateVCLKMValues(frequency);
                    break;
                case DATATYPE.TXCLK:
                    this.GenerateTXCLKValues(frequency);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Takes already-encoded values as they are, with no range check.
        /// </summary>
        public PLLValues(int a, int b, int c, int d, int e)
        {
            this.A = a;
            this.B = b;
            this.C = c;
            this.D = d;
            this.E = e;
        }

        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public int E { get; set; }

        private void setValue(int a, int b, int c, int d, int e)
        {
            this.A = a;
            this.B = b;
            this.C = c;
            this.D = d;
            this.E = e;
        }


        public void GenerateVCLKValues(double frequency)
        {
            List<int> InTmp = new();
            // Candidate preOut runs from 1 while frequency * preOut <= 1200 and is capped at 256.
            // Example: 148.5 gives 1..8, since 148.5 * 9 = 1336.5. A target above 1200 yields no
            // candidates, and the result is all zero.
            for (int COUNT = 1; 1200 >= frequency * COUNT; COUNT++)
            {
                if (COUNT <= 256)
                {
                    InTmp.Add(COUNT);
                }
            }

            List<(int preOut, int mDiv, int nDiv)> list = new();
            foreach (int preOut in InTmp)
            {
                for (int mDiv = 1; mDiv <= 256; mDiv++)
                {
                    for (int nDiv = 1; nDiv <= 256; nDiv++)
                    {
                        // Because CPM is truncated, the reproduced frequency, source * CPM * nDiv
                        // / (mDiv * preOut), lands at or just below the target apart from
                        // floating-point rounding.
                        int Tmp_CPM = (int)(frequency * preOut * ((double)mDiv / (double)nDiv) * (1 / (double)Constants.sourceFreq_spartan));

                        //VCLKの制限
                        if (
                            //PLLCK制限
                            600 <= frequency * preOut * mDiv / nDiv && frequency * preOut * mDiv / nDiv <= 1200 &&
                            1 <= Tmp_CPM && Tmp_CPM <= 256 &&
                           5 <= (Constants.sourceFreq_spartan * Tmp_CPM) / (double)mDiv && (Constants.sourceFreq_spartan * Tmp_CPM) / (double)mDiv <= 333 &&
                           600 <= Constants.sourceFreq_spartan * ((float)(Tmp_CPM * nDiv) / (float)mDiv) && Constants.sourceFreq_spartan * ((float)(Tmp_CPM * nDiv) / (float)mDiv) <= 1200
                            )
                        {

                            list.Add(new(preOut, mDiv, nDiv));
                        }

                    }
                }
            }

            List<(double errorFreq, int cpm, int mDiv, int nDiv, int preOut)> last_val = new();
            foreach ((int preOut, int mDiv, int nDiv) in list)
            {

                // CPM is recomputed with the same expression, so it matches the value tested in
                // the sweep.
                int Tmp_CPM = (int)(frequency * preOut * ((double)mDiv / (double)nDiv) * (1 / (double)Constants.sourceFreq_spartan));

                double Tmp_Freq = CalcurateFrequency_spartan(Tmp_CPM, mDiv, nDiv, preOut);

                // Math.Sqrt of the square is the absolute error. Exact hits are always kept; other
                // hits are kept only while fewer than 30000 entries are stored, and that count
                // includes the exact hits.
                if (Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)) == 0.0)
                {
                    //中身が減らなさそうな処理ではあるが、誤差ゼロを見つけるまではすべて保存
                    last_val.Add(new(Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                }
                else
                {
                    if (Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)) <= 0.05)
                    {
                        if (last_val.Count < 30000)
                        {
                            last_val.Add(new(Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                        }
                    }

                }

            }

            //周波数の誤差を減らしたい
            last_val.Sort((n, n1) => { return n.cpm.CompareTo(n1.cpm); });
            // Entries are tried in order of rising error, then rising CPM, since OrderBy keeps the
            // CPM order of equal errors. The check below can still reject the best ones.
            last_val = last_val.OrderBy(n => n.errorFreq).ToList();

            // IsCheckRightValue_VCLK also requires source * CPM in 600..1200, which the sweep did
            // not test, so entries with lower error can still be skipped here.
            foreach ((double errFreq, int cpm, int mDiv, int nDiv, int preOut) in last_val)
            {
                //入力値によっては制限を外れてしまう値を使用するため、ここでもチェック
                if (IsCheckRightValue_VCLK(cpm, mDiv, nDiv, preOut, 1))
                {
                    // Each value is stored minus one so it fits 0..255. E stays 1, and
                    // CalcurateFrequency adds the one back to A..D only.
                    this.setValue(cpm - 1, mDiv - 1, nDiv - 1, preOut - 1, 1);
                    return;
                }

            }

            // Reached when no entry passes, including when the candidate list was empty;
            // frequencies computed from these values have a zero divisor.
            this.setValue(0, 0, 0, 0, 0);
            return;
        }

        public void GenerateVCLKMValues(double frequency)
        {
            List<int> InTmpA = new();
            List<int> InTmpB = new();
            // Integer division with the truncated frequency places frequency * COUNT / 8 near 600
            // at the start. Example: 74.25 gives 4800 / 74 = 64, and the loop runs while COUNT <=
            // 129, so InTmpA holds 64, 72, ..., 128.
            int count_start = 4800 / (int)frequency;

            for (int COUNT = count_start; 1200 >= frequency * COUNT / 8.0; COUNT++)
            {
                // Multiples of 8 up to 1024 go to InTmpA and larger ones to InTmpB; larger ones
                // only appear when frequency * 1032 / 8 <= 1200, that is for a frequency of about
                // 9.3 or less.
                if (COUNT % 8 == 0 && COUNT != 0 && COUNT <= 1024)
                {
                    InTmpA.Add(COUNT);
                }
                else if (COUNT % 8 == 0 && COUNT != 0)
                {
                    InTmpB.Add(COUNT);
                }
            }

            if (InTmpA.Count == 0)
            {
                // Both names now refer to one list, which makes the two counts equal in the
                // selection loop below.
                InTmpA = InTmpB;
            }

            //テーブル作成
            List<(int preOut, int mDiv, int nDiv)> list = new();
            foreach (int preOut in InTmpA)
            {
                for (int mDiv = 8; mDiv <= 1024; mDiv++)
                {
                    // Here preOut / 8.0 and 8.0 / source cancel to frequency * preOut * mDiv /
                    // (nDiv * source). It is truncated as in the VCLK search, so the reproduced
                    // frequency does not exceed the target beyond rounding.
                    for (int nDiv = 16; nDiv <= 512; nDiv++)
                    {
                        //テーブルからCPMを計算
                        int Tmp_CPM = (int)(frequency * (preOut / 8.0) * ((double)mDiv / (double)nDiv) * (8.0 / Constants.sourceFreq_artix));

                        //vclkmの制限を確認
                        if (//PLLCK制限
                            600 <= frequency * (preOut / 8.0) * ((double)mDiv / (double)nDiv) && frequency * (preOut / 8.0) * ((double)mDiv / (double)nDiv) <= 1200 &&
                            16 <= Tmp_CPM && Tmp_CPM <= 512 && //Post PLL制限
                            600 <= Constants.sourceFreq_artix * ((Tmp_CPM * nDiv) / (mDiv * 8.0)) && Constants.sourceFreq_artix * ((Tmp_CPM * nDiv) / (mDiv * 8.0)) <= 1200
                            )
                        {
                            list.Add(new(preOut, mDiv, nDiv));
                        }

                    }
                }
            }

            //制限内に収まる周波数とPLLの値をlast_valに保存
            List<(double errorFreq, int cpm, int mDiv, int nDiv, int preOut)> last_val = new();

            foreach ((int preOut, int mDiv, int nDiv) in list)
            {
                //テーブルからCPMを計算
                int Tmp_CPM = (int)(frequency * (preOut / 8.0) * ((double)mDiv / (double)nDiv) * (8.0 / Constants.sourceFreq_artix));

                //予測した周波数を計算
                double Tmp_Freq = CalcurateFrequency_artix(Tmp_CPM, mDiv, nDiv, preOut);

                if (Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)) == 0.0)
                {
                    //中身が減らなさそうな処理ではあるが、誤差ゼロを見つけるまではすべて保存
                    last_val.Add(new(Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                }
                else
                {
                    //誤差が 0.05 までならば保存しておく(最大30000データ保持)
                    if (Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)) <= 0.05)
                    {
                        if (last_val.Count < 30000)
                        {
                            last_val.Add(new(Math.Sqrt((frequency - Tmp_Freq) * (frequency - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                        }
                    }

                }

            }

            //周波数の誤差が小さい→CPMの値が小さい　とソート
            last_val.Sort((n, n1) => { return n.cpm.CompareTo(n1.cpm); });
            last_val = last_val.OrderBy(n => n.errorFreq).ToList();

            foreach ((double errFreq, int cpm, int mDiv, int nDiv, int preOut) in last_val)
            {
                //値の調整をDIVIDEで行なっている関係で、事前にチェックしてない値を使用してしまうことがあるので、このタイミングでチェックを挟む
                if (InTmpA.Count == InTmpB.Count)
                {
                    // Equal counts hold when InTmpA was replaced by InTmpB, so preOut can exceed
                    // 1024 and is split into D and E. With DIVIDE = 8, the d and e bounds of
                    // IsCheckRightValue_VCLKM hold for any preOut up to 131064, and no other bound
                    // involves DIVIDE. An accepted entry therefore gets D = 8 and E = preOut / 8;
                    // for example, 1040 becomes 8 and 130.
                    for (int DIVIDE = 8; DIVIDE <= preOut; DIVIDE += 8)
                    {
                        if (IsCheckRightValue_VCLKM(cpm, mDiv, nDiv, DIVIDE, preOut / DIVIDE))
                        {
                            this.setValue(cpm, mDiv, nDiv, DIVIDE, preOut / DIVIDE);
                            return;
                        }
                    }
                }
                else
                {
                    // In this branch preOut comes from InTmpA and is at most 1024, so it goes into
                    // D whole with E = 1, stored without the minus-one encoding.
                    if (IsCheckRightValue_VCLKM(cpm, mDiv, nDiv, preOut, 1))
                    {
                        this.setValue(cpm, mDiv, nDiv, preOut, 1);
                        return;
                    }
                }
            }

            this.setValue(0, 0, 0, 0, 0);
            return;
        }

        public void GenerateTXCLKValues(double frequency)
        {
            // The search targets half the requested frequency; TXCLKItem doubles the reproduced
            // value back.
            double tvc_rate = frequency / 2.0;


            List<int> InTmpA = [];

            // Integer division gives 0 when tvc_rate is 2 or more and 1 when it truncates to 1.
            int count_start = 1 / (int)(tvc_rate);

            // Only 16, 32, 48 and 64 can be picked, each only while tvc_rate * COUNT / 8 <= 1200.
            // Example: 594 gives tvc_rate 297 and the candidates 16 and 32, since 297 * 48 / 8 =
            // 1782.
            for (int COUNT = count_start; 1200 >= tvc_rate * COUNT / 8.0; COUNT += 1)
            {
                //CLK128未満はTVCRATE1-TVCRATE16を使用すれば良い
                if (COUNT != 0 && COUNT <= 64 && COUNT % 16 == 0)
                {
                    InTmpA.Add(COUNT); //vclk / 8 の値
                }
            }

            List<(int preOut, int mDiv, int nDiv)> list = [];
            foreach (int preOut in InTmpA)
            {
                for (int mDiv = 8; mDiv <= 1024; mDiv++)
                {
                    for (int nDiv = 16; nDiv <= 512; nDiv++)
                    {
                        // Uses the same CPM truncation and the same limits as the VCLKM sweep,
                        // applied to tvc_rate.
                        int Tmp_CPM = (int)(tvc_rate * (preOut / 8.0) * ((double)mDiv / (double)nDiv) * (8.0 / Constants.sourceFreq_artix));

                        if (//PLLCK制限
                            600 <= tvc_rate * (preOut / 8.0) * ((double)mDiv / (double)nDiv) && tvc_rate * (preOut / 8.0) * ((double)mDiv / (double)nDiv) <= 1200 &&
                            16 <= Tmp_CPM && Tmp_CPM <= 512 && //Post PLL制限
                            600 <= Constants.sourceFreq_artix * ((Tmp_CPM * nDiv) / (mDiv * 8.0)) && Constants.sourceFreq_artix * ((Tmp_CPM * nDiv) / (mDiv * 8.0)) <= 1200
                            )
                        {
                            list.Add(new(preOut, mDiv, nDiv));
                        }





                    }
                }
            }

            //制限内に収まる周波数とPLLの値をlast_valに保存
            List<(double errorFreq, int cpm, int mDiv, int nDiv, int preOut)> last_val = [];

            foreach ((int preOut, int mDiv, int nDiv) in list)
            {

                //テーブルからCPMを計算
                int Tmp_CPM = (int)(tvc_rate * (preOut / 8.0) * ((double)mDiv / (double)nDiv) * (8.0 / Constants.sourceFreq_artix));

                //予測した周波数を計算
                double Tmp_Freq = CalcurateFrequency_artix(Tmp_CPM, mDiv, nDiv, preOut);

                // The error is measured against tvc_rate, so 0.05 here becomes 0.1 once TXCLKItem
                // doubles the result.
                if (Math.Sqrt((tvc_rate - Tmp_Freq) * (tvc_rate - Tmp_Freq)) == 0.0)
                {
                    //中身が減らなさそうな処理ではあるが、誤差ゼロを見つけるまではすべて保存
                    last_val.Add(new(Math.Sqrt((tvc_rate - Tmp_Freq) * (tvc_rate - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                }
                else
                {
                    //誤差が 0.05 までならば保存しておく(最大30000データ保持)
                    if (Math.Sqrt((tvc_rate - Tmp_Freq) * (tvc_rate - Tmp_Freq)) <= 0.05)
                    {
                        if (last_val.Count < 30000)
                        {
                            last_val.Add(new(Math.Sqrt((tvc_rate - Tmp_Freq) * (tvc_rate - Tmp_Freq)), Tmp_CPM, mDiv, nDiv, preOut));
                        }
                    }

                }

            }

            //周波数の誤差が小さい→CPMの値が小さい　とソート
            last_val.Sort((n, n1) => { return n.cpm.CompareTo(n1.cpm); });
            last_val = last_val.OrderBy(n => n.errorFreq).ToList();

            foreach ((double errFreq, int cpm, int mDiv, int nDiv, int preOut) in last_val)
            {
                // Every candidate preOut is at most 64 and E is 1, so the d and e bounds never
                // reject an entry here; any rejection comes from the CPM, mDiv, nDiv or clock
                // bounds.
                if (IsCheckRightValue_TXCLK(cpm, mDiv, nDiv, preOut, 1))
                {
                    this.setValue(cpm, mDiv, nDiv, preOut, 1);
                    return;
                }

            }

            // Reached when no entry passes or none was found at all.
            this.setValue(0, 0, 0, 0, 0);
            return;
        }

        /// <summary>
        /// The divisor is b * d * e, and the integer products are formed before the cast to double;
        /// a zero divisor gives an infinite or NaN result.
        /// </summary>
        private double CalcurateFrequency_spartan(int a, int b, int c, int d, int e)
        {
            return Constants.sourceFreq_spartan * (((double)(a * c) / (double)(b * d * e)));
        }

        /// <summary>
        /// Same formula with d and e already multiplied into de; the VCLK search passes preOut
        /// here.
        /// </summary>
        private double CalcurateFrequency_spartan(int a, int b, int c, int de)
        {
            return Constants.sourceFreq_spartan * (((double)(a * c) / (double)(b * de)));
        }

        /// <summary>
        /// Artix用の計算式
        ///
        /// a : CPM
        /// b : MDIV
        /// c : NDIV
        /// d : Divideってここでは実態ないけど適当に入力
        /// de : PreOutDIvider=2)
        /// </summary>
        private double CalcurateFrequency_artix(int a, int b, int c, int d, int e)
        {
            return Constants.sourceFreq_artix * (((double)(a * c) / (double)(b * d * e)));
        }

        /// <summary>
        /// Same formula with the output dividers already combined into de; the VCLKM and TXCLK
        /// searches pass preOut here.
        /// </summary>
        private double CalcurateFrequency_artix(int a, int b, int c, int de)
        {
            return Constants.sourceFreq_artix * (((double)(a * c) / (double)(b * de)));
        }

        /// <summary>
        /// Reads only the values passed in, not this instance's A..E. The VCLK case adds one to
        /// A..D to undo the stored encoding; VCLKM and TXCLK use the values as stored. Unknown
        /// types return 0.
        /// </summary>
        public float CalcurateFrequency(PLLValues values, DATATYPE datatype)
        {
            switch (datatype)
            {
                case DATATYPE.VCLK:
                    return (float)CalcurateFrequency_spartan(values.A + 1, values.B + 1, values.C + 1, values.D + 1, values.E);
                case DATATYPE.VCLKM:
                    return (float)CalcurateFrequency_artix(values.A, values.B, values.C, values.D, values.E);
                case DATATYPE.TXCLK:
                    return (float)CalcurateFrequency_artix(values.A, values.B, values.C, values.D, values.E);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Accepts a, b, c and d in 1..256 and e only when it equals 1, with source * a and source
        /// * a * c / b both in 600..1200.
        /// </summary>
        private bool IsCheckRightValue_VCLK(int a, int b, int c, int d, int e)
        {
            //制限チェック an: [1, 256], mdiv: [1, 256], ndiv: [1, 256], pre-output-divider: 1, 2, 4, 8
            //圧縮して [0, 255] する場合は +1 するのを忘れない
            if (1 <= a && a <= 256 &&
               1 <= c && c <= 256 &&
               1 <= b && b <= 256 &&
               1 <= d && d <= 256 &&
               1 <= e && e <= 1 &&

               600 <= Constants.sourceFreq_spartan * a && Constants.sourceFreq_spartan * a <= 1200 &&
               600 <= Constants.sourceFreq_spartan * ((float)(a * c) / (float)b) && Constants.sourceFreq_spartan * ((float)(a * c) / (float)b) <= 1200)

            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// d must be a multiple of 8 in 8..1024 and e must lie in 1..16383; the clocks tested are
        /// source * a / 8 and source * a * c / (8 * b).
        /// </summary>
        private bool IsCheckRightValue_VCLKM(int a, int b, int c, int d, int e)
        {
            //制限チェック cpm : [16, 512], mdiv: [8, 1024], ndiv: [16, 512], pre-output-divider: 8の倍数走査する, post-output c: 8,16,32,64,128,256,512,1024|8倍単位走査する
            if (16 <= a && a <= 512 &&
               16 <= c && c <= 512 &&
               8 <= b && b <= 1024 &&
               8 <= d && d <= 1024 && d % 8 == 0 &&
               1 <= e && e <= 16383 &&

               600 <= Constants.sourceFreq_artix * a / 8.0 && Constants.sourceFreq_artix * a / 8.0 <= 1200 &&
               600 <= Constants.sourceFreq_artix * ((float)(a * c) / (float)(b * 8)) && Constants.sourceFreq_artix * ((float)(a * c) / (float)(b * 8)) <= 1200)

            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Differs from the VCLKM check only in d, which may be any value in 1..64, and e, which
        /// must be exactly 1.
        /// </summary>
        public bool IsCheckRightValue_TXCLK(int a, int b, int c, int d, int e)
        {
            //制限チェック cpm : [16, 512], mdiv: [8, 1024], ndiv: [16, 512], pre-output-divider: 8の倍数走査する, post-output c: 8,16,32,64,128,256,512,1024|8倍単位走査する
            if (16 <= a && a <= 512 &&
               16 <= c && c <= 512 &&
               8 <= b && b <= 1024 &&
               1 <= d && d <= 64 &&
               1 <= e && e <= 1 &&
               600 <= Constants.sourceFreq_artix * a / 8.0 && Constants.sourceFreq_artix * a / 8.0 <= 1200 &&
               600 <= Constants.sourceFreq_artix * ((float)(a * c) / (float)(b * 8)) && Constants.sourceFreq_artix * ((float)(a * c) / (float)(b * 8)) <= 1200)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
