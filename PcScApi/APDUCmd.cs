using System;

namespace PcScApi
{
    /// <summary>
    /// Builds a command APDU in one of the short layouts: header only (4 bytes), header+Le (5),
    /// header+Lc+data (5+n), or header+Lc+data+Le (6+n). Lc and Le are single bytes, so the
    /// extended length forms are never produced and more than 255 data bytes are refused.
    /// </summary>
    public class APDUCmd
    {
        // Represents a command APDU according ISO/IEC7816-4
        // Contains methods for multiple use cases
        // APDUCmd(byte,...) for byte array input
        // APDUCmd(string,...) for string input (e.g. "7E 05 10 1A C5 FF 21")
        // APDUCmd(string) to handover a raw APDU (e.g. "B0 90 05 00 00 70 8F BA 16 5E 28 F4 0F BC D0 0A FB 37 9E AD DA 55 3B 15 1C 65 EE 8B AF F8 EC F3 B3 36 DC CD 2B 75 5D 4E 8A 34 9B D0 A6 49 6F 6C A8 F9 E3 A2 31 37 12 5E 53 78 0C 98 86 9C 09 EC FC E6 31")

        private byte _CLA;                  // Instruction class
        private byte _INS;                  // Instruction
        private byte _P1;                   // Parameter 1
        private byte _P2;                   // Parameter 2
        private byte _LC;                   // Data field length byte
        private byte[] _DataIn;           // Command Data
        private byte _LE;                   // Le field byte
        private byte[] _APDUArray;          // Complete Command APDU as byte array
        private string _APDUStr;            // Complete Command APDU as string
        private string _DataInStr;             // Command Data as string

        /// <summary>
        /// Header-only form. LC and LE stay 0, and DataIn and DataInStr stay null.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2) // Inizialize APDUCmd class, if data is not required
        {
            // Inizialize APDUCmd class as byte array APDU, if data is not required
            // Set the member variables
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;

            this._APDUArray = new byte[4] { Class, Instruction, Parameter1, Parameter2 };
            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// CommandData must not be null, because its Length is read directly. Lc is one byte, so
        /// more than 255 data bytes throw ArgumentOutOfRangeException.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2, byte[] CommandData) // Inizialize APDUCmd class, if data is required as byte array
        {
            // Inizialize APDUCmd class as byte array APDU, if data is required as byte array
            // Set the member variables
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;
            if (CommandData.Length > 255) throw new ArgumentOutOfRangeException(nameof(CommandData), "Lc takes at most 255 data bytes");
            this._LC = (byte)CommandData.Length;
            // This stores the caller's array itself, so changing it later changes DataIn but not
            // the already built APDUArray or strings.
            this._DataIn = CommandData;
            this._DataInStr = createStrFromByteArray(this._DataIn);

            // Create APDU as byte array
            this._APDUArray = new byte[5 + CommandData.Length];
            this._APDUArray[0] = Class;
            this._APDUArray[1] = Instruction;
            this._APDUArray[2] = Parameter1;
            this._APDUArray[3] = Parameter2;
            this._APDUArray[4] = (byte)CommandData.Length;
            for (int i = 0; i < CommandData.Length; i++)
                this._APDUArray[i + 5] = CommandData[i];

            // Create APDU as string
            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// Same layout as the byte[] overload, but the data is parsed first, so Lc comes from the
        /// parsed byte count and not from the string length. Parse errors from
        /// createByteArrayFromStr propagate out of the constructor.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2, string CommandData) // Inizialize APDUCmd class, if data is required as string as parameter
        {
            // Data is required as hex string, so it gets converted to a byte array.
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;
            this._DataIn = createByteArrayFromStr(CommandData);
            if (this._DataIn.Length > 255) throw new ArgumentOutOfRangeException(nameof(CommandData), "Lc takes at most 255 data bytes");
            this._LC = (byte)this._DataIn.Length;
            this._DataInStr = createStrFromByteArray(this._DataIn);

            this._APDUArray = new byte[5 + this._DataIn.Length];
            this._APDUArray[0] = Class;
            this._APDUArray[1] = Instruction;
            this._APDUArray[2] = Parameter1;
            this._APDUArray[3] = Parameter2;
            this._APDUArray[4] = (byte)this._DataIn.Length;
            for (int i = 0; i < this._DataIn.Length; i++)
                this._APDUArray[i + 5] = this._DataIn[i];


            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// Le-only form. An Le of 0 is still written as a fifth byte, so this always yields 5
        /// bytes, unlike the 4-byte header-only form.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2, byte LengthExpected) // Inizialize APDUCmd class, if length expected from server is stated
        {
            // Stating length expected from server, no data required
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;
            this._LE = LengthExpected;

            this._APDUArray = new byte[5] { Class, Instruction, Parameter1, Parameter2, LengthExpected };
            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// Full form, with Le after the data: index 5+n. For example, 2 data bytes with Le 0x10
        /// give 8 bytes: CLA INS P1 P2 02 d0 d1 10.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2, byte[] CommandData, byte LengthExpected) // Inizialize APDUCmd class, if length expected from server is stated and data is required as byte array
        {
            // Stating length expected from server, data required as byte array
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;
            if (CommandData.Length > 255) throw new ArgumentOutOfRangeException(nameof(CommandData), "Lc takes at most 255 data bytes");
            this._LC = (byte)CommandData.Length;
            this._DataIn = CommandData;
            this._DataInStr = createStrFromByteArray(this._DataIn);
            this._LE = LengthExpected;

            this._APDUArray = new byte[6 + CommandData.Length];
            this._APDUArray[0] = Class;
            this._APDUArray[1] = Instruction;
            this._APDUArray[2] = Parameter1;
            this._APDUArray[3] = Parameter2;
            this._APDUArray[4] = (byte)CommandData.Length;
            for (int i = 0; i < CommandData.Length; i++)
                this._APDUArray[i + 5] = CommandData[i];
            this._APDUArray[CommandData.Length + 5] = LengthExpected;

            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// Full form with hex-text data. Lc and the Le position depend on the parsed byte count.
        /// </summary>
        public APDUCmd(byte Class, byte Instruction, byte Parameter1, byte Parameter2, string CommandData, byte LengthExpected) // Inizialize APDUCmd class, if length expected from server is stated and data is required as string
        {
            // Stating length expected from server, data required as hex string, so it gets converted to a byte array
            this._CLA = Class;
            this._INS = Instruction;
            this._P1 = Parameter1;
            this._P2 = Parameter2;
            this._DataIn = createByteArrayFromStr(CommandData);
            if (this._DataIn.Length > 255) throw new ArgumentOutOfRangeException(nameof(CommandData), "Lc takes at most 255 data bytes");
            this._LC = (byte)this._DataIn.Length;
            this._DataInStr = createStrFromByteArray(this._DataIn);
            this._LE = LengthExpected;

            this._APDUArray = new byte[6 + this._DataIn.Length];
            this._APDUArray[0] = Class;
            this._APDUArray[1] = Instruction;
            this._APDUArray[2] = Parameter1;
            this._APDUArray[3] = Parameter2;
            this._APDUArray[4] = (byte)this._DataIn.Length;
            for (int i = 0; i < this._DataIn.Length; i++)
                this._APDUArray[i + 5] = this._DataIn[i];
            this._APDUArray[this._DataIn.Length + 5] = LengthExpected;

            this._APDUStr = createStrFromByteArray(this._APDUArray);
        }

        /// <summary>
        /// All fields stay default: bytes 0, arrays and strings null. ToString therefore returns
        /// null.
        /// </summary>
        public APDUCmd() // Constructor for an empty APDUCmd
        {
            // Constructor for an empty APDUCmd
        }

        /// <summary>
        /// Parses a complete command. APDUStr keeps RawApdu exactly as passed, including any "0x"
        /// prefixes or lack of spaces, so it can differ from the normalized text the other
        /// constructors produce.
        /// </summary>
        public APDUCmd(string RawApdu) // Constructor for a ready-made APDUCmd as string
        {
            // Only the parts of the APDU, that are there, get set.
            // Length of APDU is determined first
            byte[] APDUBuffer = createByteArrayFromStr(RawApdu);
            this._APDUArray = APDUBuffer;
            this._APDUStr = RawApdu;

            // Inputs shorter than 4 bytes leave the header fields at 0, but APDUArray still holds
            // them.
            if (APDUBuffer.Length >= 4) // CLA, INS, P1 & P2 are there
            {
                this._CLA = APDUBuffer[0];
                this._INS = APDUBuffer[1];
                this._P1 = APDUBuffer[2];
                this._P2 = APDUBuffer[3];
            }

            // Exactly 5 bytes are read as header+Le, never as header+Lc with no data.
            if (APDUBuffer.Length == 5) // LE is there
                this._LE = APDUBuffer[4];

            // Longer inputs are read as having Lc at index 4. The total length must be Lc+5 or
            // Lc+6, otherwise the copy below runs past the Lc-sized DataIn and throws.
            if (APDUBuffer.Length > 5) // LC & Data Field is there
            {
                this._LC = APDUBuffer[4];
                this._DataIn = new byte[this._LC]; // Data array is initialized with size of LC

                // One byte beyond Lc+5 is taken as Le. For example, 07 bytes "00 A4 04 00 01 3F
                // 10" have Lc 1, so 3F is data and 10 is Le.
                if (APDUBuffer.Length > (this._LC + 5)) // LE is there
                {
                    // The data bytes copied here are indices 5 through Length-2, that is
                    // everything except the trailing Le.
                    if (APDUBuffer.Length - 2 >= 5) // Data is in between position 5 to x-1
                        for (int i = 5; i < APDUBuffer.Length - 1; i++)
                            this._DataIn[i - 5] = APDUBuffer[i];

                    this._DataInStr = createStrFromByteArray(this._DataIn);

                    this._LE = APDUBuffer[APDUBuffer.Length - 1]; // LE is x
                }

                else // Data goes to end of APDU
                {
                    for (int i = 5; i < APDUBuffer.Length; i++)  //Data ends with position x
                        this._DataIn[i - 5] = APDUBuffer[i];

                    this._DataInStr = createStrFromByteArray(this._DataIn);
                }
            }
        }

        #region Helper functions

        /// <summary>
        /// This function converts a byte array to a string of hex values separated by blank spaces.
        /// </summary>
        /// <param name="byteArray">The byte array, which should be converted</param>
        /// <returns>The resulting string</returns>
        private string createStrFromByteArray(byte[] byteArray)
        {
            // For an empty array this returns "" rather than null.
            string result = "";

            if (byteArray.Length == 0)
                return result;

            // Every byte except the last gets a trailing space, so there is no trailing blank. For
            // example, {0x7E,0x05} gives "7E 05".
            for (int i = 0; i < (byteArray.Length - 1); i++)
                result = result + string.Format("{0:X02}", byteArray[i]) + " ";

            result = result + string.Format("{0:X02}", byteArray[byteArray.Length - 1]);

            return result;
        }

        /// <summary>
        /// This function converts a string of hex values to the corresponding byte array
        /// </summary>
        /// <param name="StrIn">The string, which should be converted</param>
        /// <returns>The resulting byte array</returns>
        private byte[] createByteArrayFromStr(string StrIn)
        {
            // Accepted string formats: "10 20 A0 F1 05" or "1020A0F105"
            string strBuffer = StrIn.Replace("0x", ""); // Ignore "0x" in hex strings

            // Text without spaces is cut into 2-character pairs. An odd length makes Substring
            // throw on the last pair, and a single byte with no space, such as "A", also throws.
            if (!strBuffer.Contains(" ")) // Fill with blank spaces
            {
                string NewStrBuffer = "";
                for (int i = 0; i < strBuffer.Length; i = i + 2)
                {
                    NewStrBuffer = NewStrBuffer + strBuffer.Substring(i, 2) + " ";
                }
                strBuffer = NewStrBuffer;
            }
            // Split string
            char[] delimiters = new char[] { ' ' };
            string adjustedStrBuffer = strBuffer;
            // Only one trailing space is removed. Leading spaces, double spaces, or a space left
            // after this step produce empty parts, and int.Parse rejects those.
            if (strBuffer.EndsWith(" "))
            {
                adjustedStrBuffer = strBuffer.Substring(0, strBuffer.Length - 1);
            }
            string[] StrParts = adjustedStrBuffer.Split(delimiters);

            // Convert to byte array
            byte[] result = new byte[StrParts.Length];
            for (int i = 0; i < StrParts.Length; i++)
            {
                // Each part is parsed as hex into an int and then narrowed. A part above FF, such
                // as "100", throws OverflowException from Convert.ToByte.
                result[i] = Convert.ToByte(int.Parse(StrParts[i], System.Globalization.NumberStyles.HexNumber));
            }

            return result;
        }
        #endregion

        #region Property getters
        /// <summary>
        /// The CLA (Class Byte) of the APDU.
        /// </summary>
        public byte CLA
        {
            get { return this._CLA; }
        }

        /// <summary>
        /// The INS (Instruction Byte) of the APDU.
        /// </summary>
        public byte INS
        {
            get { return this._INS; }
        }

        /// <summary>
        /// The P1 (Parameter Byte 1) of the APDU.
        /// </summary>
        public byte P1
        {
            get { return this._P1; }
        }

        /// <summary>
        /// The P2 (Parameter Byte 2) of the APDU.
        /// </summary>
        public byte P2
        {
            get { return this._P2; }
        }

        /// <summary>
        /// The length of the command data being sent with the APDU command.
        /// </summary>
        public byte LC
        {
            get { return this._LC; }
        }

        /// <summary>
        /// A byte array containing the command data being sent with the APDU.
        /// </summary>
        public byte[] DataIn
        {
            // This returns the stored array itself, not a copy.
            get { return this._DataIn; }
        }

        /// <summary>
        /// The length of data expected in the response.
        /// </summary>
        public byte LE
        {
            get { return this._LE; }
        }

        /// <summary>
        /// A byte array containing the complete Command APDU.
        /// </summary>
        public byte[] APDUArray
        {
            // This returns the same array instance as ToByteArray.
            get { return this._APDUArray; }
        }

        /// <summary>
        /// A string containing the complete Command APDU.
        /// </summary>
        public string APDUStr
        {
            get { return this._APDUStr; }
        }

        /// <summary>
        /// A string containing the payload data (input) of the APDU.
        /// </summary>
        public string DataInStr
        {
            get { return this._DataInStr; }
        }
        #endregion

        /// <summary>
        /// Overrides default ToString() function. It refers to the property APDUStr.
        /// </summary>
        /// <returns>String of APDU.</returns>
        public override string ToString()
        {
            return _APDUStr;
        }

        /// <summary>
        /// A function that returns the complete Command APDU as byte array.
        /// </summary>
        /// <returns></returns>
        public byte[] ToByteArray()
        {
            return _APDUArray;
        }
    }
};
