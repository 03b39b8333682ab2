/*
 * Measurement units; MR_NA, value zero, is the enum default.
 */
namespace Clarion.Controls.Reports
{
    public enum EMeasure
    {
        MR_NA     , MR_THOUS  , MR_POINTS  , MR_MM
    }

}
