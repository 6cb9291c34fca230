using System;
using System.Text;

namespace Terminal.Tools
{
    public class ConvertBytes
    {
        /// <summary>
        /// string:=Convert data in byte to ASCII
        /// </summary>
        /// <param name="src">data in byte format</param>
        /// <returns>data in ASCII format</returns>
        public string ConvertToASC(byte[] src)
        {
            var encode = new StringBuilder(1);
            // Zero bytes become spaces so padding keeps the length. Other bytes map to the char
            // with the same code, e.g. 0x41 gives "A".
            foreach (var b in src)
                if (b == 0x00)
                    encode.Append(" ");
                else
                    encode.Append(Convert.ToChar(b));
            return encode.ToString();
        }

        /// <summary>
        /// string:=Convert data in byte to ASCII
        /// </summary>
        /// <param name="src">data in byte format</param>
        /// <returns>data in ASCII format</returns>
        public string ConvertToASCii(byte[] src)
        {
            var encode = new StringBuilder(1);
            // Gives the same output as ConvertToASC.
            foreach (var b in src)
                if (b == 0x00)
                    encode.Append(" ");
                else
                {
                    encode.Append(Convert.ToChar(b));
                }
            return encode.ToString();
        }

        /// <summary>
        /// string:=Convert data in byte to DEC
        /// </summary>
        /// <param name="src">data in byte format</param>
        /// <returns>data in DEC format</returns>
        public string ConvertToDEC(byte[] src)
        {
            var encode = new StringBuilder(1);
            // Only values below 10 are padded, so widths vary: {5, 12, 200} gives "0512200".
            foreach (var b in src)
                if (b < 0x0A)
                    encode.Append("0" + Convert.ToString(b));
                else
                    encode.Append(Convert.ToString(b));
            return encode.ToString();
        }

        /// <summary>
        /// string:=Convert data in byte to HEX
        /// </summary>
        /// <param name="src">data in byte format</param>
        /// <returns>data in HEX format</returns>
        public string ConvertToHEX(byte[] src)
        {
            var encode = new StringBuilder(1);
            // Two uppercase hex digits per byte: {0x0A, 0xFF} gives "0AFF". Empty input gives "".
            foreach (var b in src)
                encode.Append(b.ToString("X2"));
            return encode.ToString();
        }

    }
}
