/*
 * Reads card data through TerminalFunctions; the two getters return values cached by
 * InitializeCard and stay null until it has run.
 */
namespace Terminal.Terminal
{
    public class MifareService
    {
        TerminalFunctions functions;
        private string _countryCode;
        private string _mandant;
        public string GetAkzeptanz() => _mandant;
        public string GetCountryCode() => _countryCode;
        public string GetCardNumber()
        {
            if (functions == null)
                functions = new TerminalFunctions();
            return functions.GetCardNumber();
        }

        public void InitializeCard()
        {
            functions = new TerminalFunctions();
            string block1 = functions.ReadBlock(1);
            // Block 1's string needs at least 16 characters: characters 4–7 become the country
            // code and characters 8–15 the mandant.
            _mandant = block1.Substring(8, 8);
            _countryCode = block1.Substring(4, 4);
        }
    }
}
