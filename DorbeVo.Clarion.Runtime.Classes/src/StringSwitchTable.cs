/*
 * Holds one shared static dictionary that maps strings to integers.
 */
using System.Collections.Generic;

internal class StringSwitchTable
{
    /// <summary>
    /// Static, so every caller shares it; it stays null until assigned.
    /// </summary>
    internal static Dictionary<string, int> Lookup;
}
