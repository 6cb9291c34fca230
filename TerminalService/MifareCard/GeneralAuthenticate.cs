/*
 * Packs authenticate parameters into five bytes in a fixed order, with the KeyType enum narrowed
 * to one byte; Version is fixed at 0x01 and KeyNumber defaults to 0.
 */
using System;
using TerminalService.Enums;

namespace TerminalService.MifareCard
{
    public class GeneralAuthenticate
    {
        public byte Version { get; } = 0x01;
        public byte Msb { get; set; }
        public byte Lsb { get; set; }
        public KeyType KeyType { get; set; }
        public byte KeyNumber { get; set; } = 0;

        public byte[] ToArray()
        {
            return new byte[] { Version, Msb, Lsb, (byte)KeyType, KeyNumber };
        }

    }
}
