/*
 * Reads the 16 data bytes at address 32 of a two-wire memory card through the Cherry classic API,
 * and hands them as hex to CardBlock together with the club id from the navigation controller.
 * Each read opens its own PC/SC context and card connection and closes both before returning. Any
 * nonzero return code or exception gives null.
 */
using System.Text;
using ApiLibrary;
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;
using Terminal.Tools;

namespace Terminal.Services
{
    /// <summary>
    /// A contact reader for two-wire memory cards: the card's 16 bytes at address 32 carry the
    /// same layout as the MIFARE block. The reader is the first PC/SC reader unless CurrentTerminal
    /// names another.
    /// </summary>
    public class TerminalCherry : ITerminalReader
    {
        /// <summary>
        /// Standard PC/SC values: user scope for the context, shared access so other programs may
        /// keep using the reader, and the raw protocol for the memory card.
        /// </summary>
        private const uint ScopeUser = 0;
        private const uint ShareShared = 2;
        private const uint ProtocolRaw = 0x10000;
        private const int DataAddress = 32;
        private readonly INavigationController _navigationController;

        public TerminalCherry(INavigationController navigationController)
        {
            _navigationController = navigationController;
        }

        public string CurrentTerminal { get; set; }

        /// <summary>
        /// Looked up again on every use; it is null when no reader is named and none is listed.
        /// </summary>
        private string ReaderName => CurrentTerminal ?? _navigationController.SmartCardManager.GetListReaders().FirstOrDefault();

        /// <summary>
        /// Port and baudrate are ignored, and a set CurrentTerminal counts as ready without
        /// checking that such a reader exists.
        /// </summary>
        public bool InitializeReader(string port, int baudrate) => ReaderName != null;

        public CardMetaData GetCardMetaData()
        {
            try
            {
                if (WinApi.SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out var context) != 0)
                    return null;
                try
                {
                    if (CherryClassicApi.SCardConnect(context, ReaderName, ShareShared, ProtocolRaw, out var card, out _) != 0)
                        return null;
                    try
                    {
                        var data = new byte[16];
                        // The native call fills the buffer starting at its first element; 16 bytes
                        // become the 32 hex digits CardBlock reads.
                        if (CherryClassicApi.SCard2WBPReadData(card, data.Length, ref data[0], DataAddress) != 0)
                            return null;
                        return CardBlock.ToCardMetaData(new ConvertBytes().ConvertToHEX(data), _navigationController.ClubId);
                    }
                    finally
                    {
                        WinApi.SCardDisconnect(card, 0);
                    }
                }
                finally
                {
                    WinApi.SCardReleaseContext(context);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
