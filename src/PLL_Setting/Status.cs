/*
 * Defines four processing stages with explicit integer values from zero to three.
 */
namespace PLL_Setting
{
    public enum Status
    {
        INITIALIZING = 0,
        STANDBY = 1,
        CALCURATING = 2,
        FINALIZING = 3
    }
}
