using System.Drawing;

namespace BarcodeLibrary.Codes
{
    /// <summary>
    /// An EAN-13 code from its country (2 digits), manufacturer (5) and product (5) parts, with
    /// its check digit and its bars as a bitmap.
    /// </summary>
    public class Ean13
    {
        private static readonly string[] LeftOdd = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
        private static readonly string[] LeftEven = { "0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111" };
        private static readonly string[] Right = { "1110010", "1100110", "1101100", "1000010", "1011100", "1001110", "1010000", "1000100", "1001000", "1110100" };
        // Which left digits use the even set, chosen by the first digit.
        private static readonly string[] Parity = { "LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL" };

        public Ean13(string countryCode, string manufacturerCode, string productCode)
        {
            CountryCode = countryCode;
            ManufacturerCode = manufacturerCode;
            ProductCode = productCode;
            var digits = countryCode + manufacturerCode + productCode;
            var sum = 0;
            for (var i = 0; i < 12; i++)
                sum += (digits[i] - '0') * (i % 2 == 0 ? 1 : 3);
            ChecksumDigit = ((10 - sum % 10) % 10).ToString();
        }

        public string CountryCode { get; }
        public string ManufacturerCode { get; }
        public string ProductCode { get; }
        public string ChecksumDigit { get; }
        public float Scale { get; set; } = 1;

        /// <summary>
        /// The 95 modules of the code: guards, six left digits, centre, six right digits.
        /// </summary>
        public string Modules
        {
            get
            {
                var digits = CountryCode + ManufacturerCode + ProductCode + ChecksumDigit;
                var parity = Parity[digits[0] - '0'];
                var modules = "101";
                for (var i = 1; i <= 6; i++)
                    modules += (parity[i - 1] == 'L' ? LeftOdd : LeftEven)[digits[i] - '0'];
                modules += "01010";
                for (var i = 7; i <= 12; i++)
                    modules += Right[digits[i] - '0'];
                return modules + "101";
            }
        }

        /// <summary>
        /// Black bars on white with a quiet zone of nine modules on each side.
        /// </summary>
        public Bitmap CreateBitmap(Thread thread)
        {
            var module = 3 * Scale;
            var modules = Modules;
            var bitmap = new Bitmap((int)Math.Ceiling((modules.Length + 18) * module), (int)Math.Ceiling(80 * Scale));
            using var graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            for (var i = 0; i < modules.Length; i++)
                if (modules[i] == '1')
                    graphics.FillRectangle(Brushes.Black, (i + 9) * module, 0, module, bitmap.Height);
            return bitmap;
        }
    }
}
