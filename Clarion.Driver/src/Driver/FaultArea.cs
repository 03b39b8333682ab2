/*
 * Numbers seventeen areas consecutively from zero to sixteen. Blank lines split them into groups,
 * and the last group holds six entries. Keep the values unchanged, since code may store or compare
 * them as plain integers.
 */
namespace Clarion.Driver
{
    public enum FaultArea
    {
        area_core = 0,
        area_threads = 1,
        area_stringstack = 2,
        area_decimalstack = 3,

        area_evaluator = 4,
        area_helpsystem = 5,

        area_keyboard = 6,

        area_aliases = 7,
        area_errdata = 8,

        area_msgbox = 9,

        area_heap = 10,

        area_csl = 11,
        area_ctl = 12,
        area_wsl = 13,
        area_wslevent = 14,
        area_wsldial = 15,
        area_wslwind = 16,

    }
}
