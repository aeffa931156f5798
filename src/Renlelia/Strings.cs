/*
 * Declares two internal static dictionaries that map string keys to integer values, shared within
 * the assembly.
 */
using System.Collections.Generic;
using System.Resources;

namespace Renlelia
{
	internal class Strings
    {
      internal static System.Collections.Generic.Dictionary<string,int> enumParser;
      internal static Dictionary<string, int> constantParser;
    }
}
