/*
 * Holds one video mode as pixel counts: active width and height, back and front porches, and sync
 * widths. It is set once through the constructor and can be changed afterwards through the
 * properties.
 */
namespace PLL_Setting
{
    public class VideoView
    {
        /// <summary>
        /// The argument order is porches first, then sync, while NvVideoTiming's constructors take
        /// sync widths before the porches.
        /// </summary>
        public VideoView(int validWidth, int validHeight, int vBackPorch, int vFrontPorch, int hBackPorch, int hFrontPorch, int vSync, int hSync)
        {
            this.ValidWidth = validWidth;
            this.ValidHeight = validHeight;
            this.VBackPorch = vBackPorch;
            this.VFrontPorch = vFrontPorch;
            this.HBackPorch = hBackPorch;
            this.HFrontPorch = hFrontPorch;
            this.VSync = vSync;
            this.HSync = hSync;
        }

        /// <summary>
        /// Private, so code outside the class must use the eight-argument constructor.
        /// </summary>
        private VideoView()
        {
            this.ValidWidth = 0;
            this.ValidHeight = 0;
            this.VBackPorch = 0;
            this.VFrontPorch = 0;
            this.HBackPorch = 0;
            this.HFrontPorch = 0;
            this.VSync = 0;
            this.HSync = 0;
        }


        public int ValidWidth { get; set; }
        public int ValidHeight { get; set; }
        public int VBackPorch { get; set; }
        public int VFrontPorch { get; set; }
        public int HBackPorch { get; set; }
        public int HFrontPorch { get; set; }
        public int VSync { get; set; }
        public int HSync { get; set; }


    }
}
