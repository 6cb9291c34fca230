/*
 * Checks that a fixed, named PC/SC reader is attached, and turns the MIFARE card on it into a
 * CardMetaData holding acceptance, card number and country code. The club id comes from the
 * navigation controller, not from the card. The subclasses only supply the reader name. Reading
 * first points the static TerminalFunctions.ReaderName at this reader, so that setting is shared
 * by every service, and the one that read last decides it.
 */
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;
using Terminal.Terminal;

namespace Terminal.Services
{
    /// <summary>
    /// A PC/SC MIFARE reader found by its reader name; the card is read through MifareService.
    /// </summary>
    public abstract class MifareTerminalService : ITerminalReader
    {
        private readonly INavigationController _navigationController;

        protected MifareTerminalService(INavigationController navigationController, string readerName)
        {
            _navigationController = navigationController;
            CurrentTerminal = readerName;
        }

        public string CurrentTerminal { get; set; }

        /// <summary>
        /// Port and baudrate are ignored. The result is true only when the configured name is among
        /// the readers the smart-card manager lists at this moment.
        /// </summary>
        public bool InitializeReader(string port, int baudrate) =>
            _navigationController.SmartCardManager.GetListReaders().Contains(CurrentTerminal);

        public CardMetaData GetCardMetaData()
        {
            try
            {
                TerminalFunctions.ReaderName = CurrentTerminal;
                var mifare = new MifareService();
                mifare.InitializeCard();
                return new CardMetaData
                {
                    Acceptance = mifare.GetAkzeptanz(),
                    CardNumber = mifare.GetCardNumber(),
                    CountryCode = mifare.GetCountryCode(),
                    ClubId = _navigationController.ClubId
                };
            }
            catch (Exception)
            {
                // Any exception while reading gives null, so callers must check the result for
                // null.
                return null;
            }
        }
    }

    public class CherryMifareTerminalService : MifareTerminalService
    {
        public CherryMifareTerminalService(INavigationController navigationController)
            : base(navigationController, "Cherry Smartcard Terminal TC 13xx-CL 0")
        {
        }
    }

    public class AcsTerminalService : MifareTerminalService
    {
        public AcsTerminalService(INavigationController navigationController)
            : base(navigationController, "ACS ACR122 0")
        {
        }
    }
}
