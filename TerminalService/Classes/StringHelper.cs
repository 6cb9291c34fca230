using System;
using System.Linq;

namespace TerminalService.Classes
{
    public static class StringHelper
    {
        /// <summary>
        /// Reverses a string e.g. 1234 => 4321
        /// </summary>
        /// <param name="s">string to reverse</param>
        /// <returns>reversed string</returns>
        public static string ReverseString(string s)
        {
            // Reverses UTF-16 code units, so surrogate pairs and combining marks end up split or
            // reordered.
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }

    }
}
