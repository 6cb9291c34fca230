/*
 * Checks the APDU command and response types, the byte and string reversal helpers, and the byte
 * layout of the Mifare general-authenticate block. Commands are built from header bytes plus an
 * optional Le, data bytes or hex text, or are parsed back from a hex string. Responses split the
 * trailing two status bytes off the data.
 */
using PcScApi;
using TerminalService.Classes;
using TerminalService.Enums;
using TerminalService.MifareCard;
using Xunit;

namespace Tests;

public class PcScTests
{
    [Fact]
    public void CommandApduIsBuiltInEachForm()
    {
        // A header alone gives four bytes, written as uppercase hex separated by spaces.
        Assert.Equal("FF CA 00 00", new APDUCmd(0xFF, 0xCA, 0x00, 0x00).APDUStr);
        Assert.Equal("FF B0 00 01 10", new APDUCmd(0xFF, 0xB0, 0x00, 0x01, (byte)0x10).APDUStr);
        // Lc is not passed; it comes from the data length, 2, and is written before the data.
        var withData = new APDUCmd(0xFF, 0x82, 0x00, 0x00, new byte[] { 0xA0, 0xA1 });
        Assert.Equal(new byte[] { 0xFF, 0x82, 0x00, 0x00, 0x02, 0xA0, 0xA1 }, withData.ToByteArray());
        Assert.Equal(2, withData.LC);
        // Data may come as unspaced hex text: "0102" becomes two bytes after Lc 02, and Le 10
        // comes last.
        Assert.Equal("FF 86 00 00 02 01 02 10", new APDUCmd(0xFF, 0x86, 0x00, 0x00, "0102", 0x10).APDUStr);
        Assert.Equal("A0 A1", new APDUCmd(0xFF, 0x82, 0x00, 0x00, "A0 A1").DataInStr);
    }

    [Fact]
    public void RawCommandApduIsParsedIntoItsFields()
    {
        var cmd = new APDUCmd("00 A4 04 00 01 3F 10");
        Assert.Equal(0xA4, cmd.INS);
        Assert.Equal(1, cmd.LC);
        Assert.Equal(new byte[] { 0x3F }, cmd.DataIn);
        Assert.Equal(0x10, cmd.LE);

        // The parser also reads bytes written with a 0x prefix and no spaces; with no byte after
        // the data, LE stays 0.
        var noLe = new APDUCmd("0xFF0xD60x000x040x020x110x22");
        Assert.Equal(new byte[] { 0x11, 0x22 }, noLe.DataIn);
        Assert.Equal(0, noLe.LE);
        // A single byte after the header is read as Le, not as Lc.
        Assert.Equal(0x05, new APDUCmd("FF B0 00 04 05").LE);
    }

    [Fact]
    public void ResponseIsSplitIntoDataAndStatusWords()
    {
        var rsp = new APDURsp(new byte[] { 0x12, 0x34, 0x90, 0x00 });
        Assert.Equal("12 34", rsp.DataOutStr);
        Assert.Equal(0x90, rsp.SW1);
        Assert.Equal(0x00, rsp.SW2);

        var statusOnly = new APDURsp(new byte[] { 0x63, 0x00 });
        // With only the two status bytes, DataOut is null rather than empty.
        Assert.Null(statusOnly.DataOut);
        Assert.Equal(0x63, statusOnly.SW1);
        // An empty response gives a null APDUStr.
        Assert.Null(new APDURsp(new byte[0]).APDUStr);
    }

    [Fact]
    public void HelpersReverseBytesAndText()
    {
        var source = new byte[] { 1, 2, 3 };
        Assert.Equal(new byte[] { 3, 2, 1 }, source.ReverseByte());
        // ReverseByte returns a new array and leaves the source as it was.
        Assert.Equal(new byte[] { 1, 2, 3 }, source);
        Assert.Equal("4321", StringHelper.ReverseString("1234"));
    }

    [Fact]
    public void GeneralAuthenticateBlockHasItsFixedLayout()
    {
        var block = new GeneralAuthenticate { Lsb = 0x04, KeyType = KeyType.KeyA, KeyNumber = 1 };
        // Five bytes: 0x01, then 0x00 and the Lsb, then 0x60 for KeyA, then the key number.
        Assert.Equal(new byte[] { 0x01, 0x00, 0x04, 0x60, 0x01 }, block.ToArray());
    }
}
