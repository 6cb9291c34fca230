using System;

namespace PcScApi
{
    /// <summary>
    /// Splits a response APDU into the payload and the two trailing status bytes. The last two
    /// bytes are always treated as SW1 SW2 once there are at least 3 bytes.
    /// </summary>
    public class APDURsp
    {
        // Represents a response APDU according ISO/IEC7816-4
        // Contains methods for multiple use cases when received as a byte array

        public const int MAX_RECV_LEN = 256 + 4;    // 256: max data len, plus 4 extra bytes

        private byte[] _APDUArray;          // Complete Response APDU as byte array
        private string _APDUStr;            // Complete Response APDU as string
        private byte[] _DataOut;            // Output payload data of APDU
        private byte _SW1;                  // Status Word 1
        private byte _SW2;                  // Status Word 2 (first two are often decoded together, e.g. "9000 -> SUCCESS")
        private string _DataOutStr;            // Ouput payload data of APDU as string

        /// <summary>
        /// retBuf must not be null. It is kept by reference as APDUArray, so later changes by the
        /// caller show through APDUArray but not through DataOut or the strings.
        /// </summary>
        public APDURsp(byte[] retBuf)
        {
            // An empty buffer leaves every field at its default: null arrays and strings, and 0
            // status bytes.
            if (retBuf.Length == 0)
                return;
            // Full string of APDU. Also assigned to a byte array.
            this._APDUStr = createStrFromByteArray(retBuf);
            this._APDUArray = retBuf;
            // For 1 or 2 bytes there is no payload, so DataOut and DataOutStr stay null and not
            // empty. A single byte sets only SW1, and SW2 stays 0.
            if (retBuf.Length <= 2) // Status words only
            {
                this._SW1 = retBuf[0];
                if (retBuf.Length == 2)
                    this._SW2 = retBuf[1];
            }


            // Payload followed by status words
            else
            {
                // Output Data in Byte Array
                this._DataOut = new byte[retBuf.Length - 2];
                for (int i = 0; i < retBuf.Length - 2; i++)
                    this._DataOut[i] = retBuf[i];
                // Output Data in String
                this._DataOutStr = createStrFromByteArray(this._DataOut);

                // Status Word 1
                this._SW1 = retBuf[retBuf.Length - 2];

                // Status Word 2
                this._SW2 = retBuf[retBuf.Length - 1];
            }
        }

        public APDURsp()
        {
        }

        #region Helper functions

        /// <summary>
        /// This function converts a byte array to a string of hex values separated by blank spaces.
        /// </summary>
        /// <param name="byteArray">The byte array, which should be converted</param>
        /// <returns>The resulting string</returns>
        private string createStrFromByteArray(byte[] byteArray)
        {
            string result = "";

            if (byteArray.Length == 0)
                return result;

            for (int i = 0; i < (byteArray.Length - 1); i++)
                result = result + string.Format("{0:X02}", byteArray[i]) + " ";

            result = result + string.Format("{0:X02}", byteArray[byteArray.Length - 1]);

            return result;
        }

        /// <summary>
        /// This function converts a string of hex values to the corresponding byte array
        /// </summary>
        /// <param name="Str">The string, which should be converted</param>
        /// <returns>The resulting byte array</returns>
        private byte[] createByteArrayFromStr(string Str)
        {
            // Accepted string formats: "10 20 A0 F1 05" or "1020A0F105"

            if (!Str.Contains(" ")) // Fill with blank spaces
            {
                string NewStrBuffer = "";
                // An odd-length string without spaces makes Substring throw on the last pair.
                for (int i = 0; i < Str.Length; i = i + 2)
                {
                    NewStrBuffer = NewStrBuffer + Str.Substring(i, 2) + " ";
                }
                Str = NewStrBuffer;
            }
            // Split string
            char[] delimiters = new char[] { ' ' };
            string adjustedStr = Str;
            if (Str.EndsWith(" "))
            {
                adjustedStr = Str.Substring(0, Str.Length - 1);
            }
            string[] StrParts = adjustedStr.Split(delimiters);


            // Convert to byte array
            byte[] result = new byte[StrParts.Length];
            for (int i = 0; i < StrParts.Length; i++)
            {
                result[i] = Convert.ToByte(int.Parse(StrParts[i], System.Globalization.NumberStyles.HexNumber));
            }

            return result;
        }
        #endregion

        #region Property getters
        /// <summary>
        /// A byte array containing the payload of the response APDU
        /// </summary>
        public byte[] DataOut
        {
            // Null whenever the response had 2 or fewer bytes.
            get { return this._DataOut; }
        }

        /// <summary>
        /// Status word 1 of the response APDU
        /// </summary>
        public byte SW1
        {
            get { return this._SW1; }
        }

        /// <summary>
        /// Status word 2 of the response APDU
        /// </summary>
        public byte SW2
        {
            get { return this._SW2; }
        }
        /// <summary>
        /// A string containing the payload of the response APDU
        /// </summary>
        public string DataOutStr
        {
            get { return this._DataOutStr; }
        }

        /// <summary>
        /// A byte array containing the response APDU.
        /// </summary>
        public byte[] APDUArray
        {
            get { return this._APDUArray; }
        }

        /// <summary>
        /// A string containing the response APDU.
        /// </summary>
        public string APDUStr
        {
            get { return this._APDUStr; }
        }
        #endregion

        /// <summary>
        /// Overrides default ToString() function. It refers to the property APDUStr.
        /// </summary>
        /// <returns>String of APDU.</returns>
        public override string ToString()
        {
            // Null for an empty or default-constructed response.
            return _APDUStr;
        }

        /// <summary>
        /// A function that returns the complete response APDU as byte array.
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            return _APDUArray;
        }
    }
}
