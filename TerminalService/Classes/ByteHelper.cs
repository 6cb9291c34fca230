/*
 * Extension method that returns a new array holding the bytes in reverse order.
 */
using System;
using System.Linq;

namespace TerminalService.Classes
{
    public static class ByteHelper
    {
        public static byte[] ReverseByte(this byte[] s)
        {
            return s.Reverse().ToArray();
        }



    }
}
