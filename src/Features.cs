/*
 * Holds a shared static string-to-integer table that starts as null.
 */
using System.Collections.Generic;

class Features
{
    internal static Dictionary<string, int> Table = null;
}
