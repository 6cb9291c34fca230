using System.IO.Ports;
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;

namespace Terminal.Services
{
    /// <summary>
    /// The serial card reader behind a Silicon Labs CP210x USB bridge. Asked with "R" and a
    /// carriage return, it answers one line: the card's block as 32 hex digits, or an empty line
    /// when no card lies on it.
    /// </summary>
    public class SiliconService : ITerminalReader
    {
        private const string ReadRequest = "R\r";
        private readonly INavigationController _navigationController;

        public SiliconService(INavigationController navigationController)
        {
            _navigationController = navigationController;
        }

        public string CurrentTerminal { get; set; } = "Silicon CP210x";

        /// <summary>
        /// Opens the port and tells whether the reader answers.
        /// </summary>
        public bool InitializeReader(string port, int baudrate)
        {
            try
            {
                Ask(port, baudrate);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public CardMetaData GetCardMetaData()
        {
            try
            {
                return CardBlock.ToCardMetaData(Ask(_navigationController.Port, _navigationController.Baudrate), _navigationController.ClubId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Ask(string port, int baudrate)
        {
            using var serialPort = new SerialPort(port, baudrate) { ReadTimeout = 1000, WriteTimeout = 1000, NewLine = "\r" };
            serialPort.Open();
            serialPort.Write(ReadRequest);
            return serialPort.ReadLine();
        }
    }
}
