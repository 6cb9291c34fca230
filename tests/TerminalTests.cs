/*
 * Tests the terminal module. ConvertBytes renders card bytes as text, and CardBlock reads the
 * country code, acceptance and card number out of a card block string. TerminalModule registers a
 * reader type in a Prism container, chosen by the club id of the registered NavigationController.
 */
using Prism.Container.Unity;
using Prism.Ioc;
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;
using Terminal;
using Terminal.Services;
using Terminal.Tools;
using Xunit;

namespace Tests;

[Collection("Container")]
public class TerminalTests
{
    [Fact]
    public void BytesConvertToAsciiDecimalAndHex()
    {
        var convert = new ConvertBytes();
        // The zero byte is shown as a space.
        Assert.Equal("A B", convert.ConvertToASC(new byte[] { 0x41, 0x00, 0x42 }));
        Assert.Equal(convert.ConvertToASC(new byte[] { 0x41, 0x00 }), convert.ConvertToASCii(new byte[] { 0x41, 0x00 }));
        // Decimal values are joined without separators, and 5 appears as 05.
        Assert.Equal("0512200", convert.ConvertToDEC(new byte[] { 5, 12, 200 }));
        // Each byte gives two uppercase hex digits, with no separator.
        Assert.Equal("0AFF", convert.ConvertToHEX(new byte[] { 0x0A, 0xFF }));
    }

    [Fact]
    public void CardDataIsTakenFromTheBlockText()
    {
        // In this text, characters 4 to 7 give the country code, 8 to 15 the acceptance and 16 to
        // 23 the card number; the club id comes from the argument.
        var card = CardBlock.ToCardMetaData("0000004923701002310000070000000\r", 43001);
        Assert.Equal("0049", card.CountryCode);
        Assert.Equal("23701002", card.Acceptance);
        Assert.Equal("31000007", card.CardNumber);
        Assert.Equal(43001, card.ClubId);

        // Empty text, text too short to hold the card number, and text made of F characters all
        // give null.
        Assert.Null(CardBlock.ToCardMetaData("", 43001));
        Assert.Null(CardBlock.ToCardMetaData("00000049237010", 43001));
        Assert.Null(CardBlock.ToCardMetaData("0000FFFFFFFFFFFFFFFFFFFFFFFFFFFF", 43001));
    }

    [Theory]
    [InlineData(43001, typeof(CherryMifareTerminalService))]
    [InlineData(43012, typeof(CherryMifareTerminalService))]
    [InlineData(43013, typeof(TerminalCherry))]
    [InlineData(4711, typeof(TerminalCherry))]
    public void ModuleChoosesTheReaderByClubId(int clubId, Type reader)
    {
        // ContainerLocator is global, which is why this class shares the Container collection.
        var container = new UnityContainerExtension();
        container.RegisterInstance<INavigationController>(new NavigationController { ClubId = clubId });
        ContainerLocator.SetContainerExtension(container);

        new TerminalModule().RegisterTypes(container);

        Assert.IsType(reader, container.Resolve<ITerminalReader>());
        if (reader == typeof(CherryMifareTerminalService))
        {
            // For the Mifare reader, the names "ACS ACR122 0" and "Silicon" also resolve to their
            // own services.
            Assert.IsType<AcsTerminalService>(container.Resolve(typeof(ITerminalReader), "ACS ACR122 0"));
            Assert.IsType<SiliconService>(container.Resolve(typeof(ITerminalReader), "Silicon"));
        }
    }
}
