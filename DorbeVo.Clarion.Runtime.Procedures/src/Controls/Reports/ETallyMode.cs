/*
 * Tally modes; tallynormal has value zero, the enum default.
 */
namespace Clarion.Controls.Reports
{
    public enum ETallyMode
    {
        tallynormal, tallypush, tallypop, tallyswap, tallydiscard, tallypush2
    }

}
