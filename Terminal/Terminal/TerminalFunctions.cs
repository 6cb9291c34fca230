using System.Runtime.InteropServices;
using ApiLibrary;
using PcScApi;
using Terminal.Tools;
using TerminalService.Enums;
using TerminalService.MifareCard;

namespace Terminal.Terminal
{
    /// <summary>
    /// Reads MIFARE Classic blocks through a PC/SC contactless reader: load the key, authenticate
    /// the block, read its 16 bytes. Block 1 holds the country code at hex digits 4-7, the
    /// acceptance at 8-15 and the card number at 16-23.
    /// </summary>
    public class TerminalFunctions
    {
        private const uint ScopeUser = 0;
        private const uint ShareShared = 2;
        private const uint ProtocolT0OrT1 = 3;
        private const uint LeaveCard = 0;
        private static readonly byte[] TransportKey = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// The reader that new instances use; the MIFARE reader services set it to their reader.
        /// </summary>
        public static string ReaderName { get; set; } = "Cherry Smartcard Terminal TC 13xx-CL 0";

        public string GetCardNumber() => ReadBlock(1).Substring(16, 8);

        /// <summary>
        /// The block as 32 hex digits; throws when no card answers.
        /// </summary>
        public string ReadBlock(int block)
        {
            if (WinApi.SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out var context) != 0)
                throw new InvalidOperationException("PC/SC nicht verfügbar");
            try
            {
                if (WinApi.SCardConnect(context, ReaderName, ShareShared, ProtocolT0OrT1, out var card, out var protocol) != 0)
                    throw new InvalidOperationException("Keine Karte auf " + ReaderName);
                try
                {
                    Transmit(card, protocol, new APDUCmd(0xFF, 0x82, 0x00, 0x00, TransportKey));
                    var authenticate = new GeneralAuthenticate { Lsb = (byte)block, KeyType = KeyType.KeyA };
                    Transmit(card, protocol, new APDUCmd(0xFF, 0x86, 0x00, 0x00, authenticate.ToArray()));
                    var response = Transmit(card, protocol, new APDUCmd(0xFF, 0xB0, 0x00, (byte)block, (byte)0x10));
                    return new ConvertBytes().ConvertToHEX(response.DataOut);
                }
                finally
                {
                    WinApi.SCardDisconnect(card, LeaveCard);
                }
            }
            finally
            {
                WinApi.SCardReleaseContext(context);
            }
        }

        private static APDURsp Transmit(IntPtr card, uint protocol, APDUCmd command)
        {
            var sendPci = Marshal.AllocHGlobal(8);
            try
            {
                Marshal.WriteInt32(sendPci, 0, (int)protocol);
                Marshal.WriteInt32(sendPci, 4, 8);
                var buffer = new byte[APDURsp.MAX_RECV_LEN];
                var length = buffer.Length;
                var send = command.ToByteArray();
                if (WinApi.SCardTransmit(card, sendPci, send, send.Length, IntPtr.Zero, buffer, ref length) != 0)
                    throw new InvalidOperationException("Übertragung fehlgeschlagen");
                var response = new APDURsp(buffer.Take(length).ToArray());
                if (response.SW1 != 0x90 || response.SW2 != 0x00)
                    throw new InvalidOperationException($"Karte antwortet {response.SW1:X2}{response.SW2:X2}");
                return response;
            }
            finally
            {
                Marshal.FreeHGlobal(sendPci);
            }
        }
    }
}
