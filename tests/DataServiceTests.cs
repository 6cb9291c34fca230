/*
 * Runs DataService against its own SQLite file, with club 43001 set on a shared
 * NavigationController. Most tests first sell a card through SellMaxi. They then read the card
 * back with Status or GetListData. Sql writes rows directly to reach states the service calls do
 * not produce, such as an expired date or zero rounds. Prices in listed records come back in whole
 * cents: a sale passed 230M is listed as 23000.
 */
using Dapper;
using GolfServices.Services;
using Microsoft.Data.Sqlite;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Models;
using Xunit;

namespace Tests;

/// <summary>
/// Each test works on a fresh data file made from Schema.sql (demo club 43001 with its card stock).
/// </summary>
public class DataServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own file name and never
    /// sees another test's sales.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"golf-{Guid.NewGuid():N}.db");
    private readonly NavigationController _controller = new() { ClubId = 43001 };
    private readonly DataService _service;

    public DataServiceTests()
    {
        _service = new DataService(_path, _controller);
    }

    public void Dispose()
    {
        // Pooled SQLite connections stay open after disposal, and without clearing them
        // File.Delete can fail on a file that is still held.
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }

    private void Sql(string sql)
    {
        // Opens its own connection past the service, so a test can set columns such as ValidUntil
        // or RestRounds directly.
        using var connection = new SqliteConnection($"Data Source={_path}");
        connection.Execute(sql);
    }

    /// <summary>
    /// Acceptance 23701002 and club 43001 are the defaults used with the Maxi card; other products
    /// pass their own acceptance, and the refusal test passes another club.
    /// </summary>
    private CardStatusResponse Status(string card, string acceptance = "23701002", int club = 43001) =>
        _service.GetCardMetaData(new CardMetaData { CardNumber = card, Acceptance = acceptance, ClubId = club }, false).Result;

    private string SellMaxi(string card, string lastName = "Meyer")
    {
        // The sale yields a success flag and a PIN; asserting the flag here stops later checks
        // from running on a card that was never sold.
        var (sold, pin) = _service.SellFenroLinMaxi(card, new Customer { LastName = lastName, FirstName = "Anna" }).Result;
        Assert.True(sold);
        return pin;
    }

    [Fact]
    public void SaleStoresCustomerRoundsPinAndSaleRecord()
    {
        var pin = SellMaxi("31000001");

        // The PIN is exactly four digits.
        Assert.Matches("^[0-9]{4}$", pin);
        var status = _service.GetCardMetaData(new CardMetaData { CardNumber = "31000001", Acceptance = "23701002", ClubId = 43001 }, true).Result;
        Assert.True(status.ExistSoldData);
        Assert.Equal(43001, status.Owner);
        Assert.Equal("Meyer", status.Name);
        Assert.Equal("Anna", status.FirstName);
        // A freshly sold Maxi carries 5 rounds.
        Assert.Equal(5, status.RestRounds);
        Assert.True(status.IsAccessAllowed && status.Is18LochRoundsAllowed && status.Is9LochRoundsAllowed);
        Assert.False(status.ShowChanger);
        // Type "V" limits the list to sale records, and the range of today holds only this one
        // sale.
        var sale = Assert.Single(_service.GetListData("V", 0, null, null, DateTime.Today, DateTime.Today));
        Assert.Equal(31000001, sale.CardNumber);
        // 18500 is the Maxi price in cents.
        Assert.Equal(18500, sale.Price);
        Assert.Equal("Meyer", (_service.GetCustomerByCard("31000001", MandantType.FenroLin).Result).LastName);
    }

    [Fact]
    public void OtherProductsSellTheirRoundsAndPrices()
    {
        Assert.True(_service.SellFenroLinFlexi("32000001", new Customer { LastName = "Kunz" }).Result.Item1);
        // A second Flexi sale on the same card adds to the first: the check below reads 8 rounds,
        // so the default sale gave 3 and this one, passed 5 rounds, added 5.
        Assert.True(_service.SellFenroLinFlexi("32000001", new Customer { LastName = "Kunz" }, 5, 5M).Result.Item1);
        Assert.True(_service.SellKitzAlpsCard("43000001", new Customer { LastName = "Berg" }, 230M).Result.Item1);
        Assert.True(_service.SellHeideGolfCard("21000001", new Customer { LastName = "Heide" }).Result.Item1);

        Assert.Equal(8, Status("32000001", "23701003").RestRounds);
        Assert.Equal(5, Status("43000001", "43636301").RestRounds);
        Assert.Equal(4, Status("21000001", "21379010").RestRounds);
        var prices = _service.GetListData("V", 0, null, null, DateTime.Today, DateTime.Today).Select(r => r.Price);
        // One record per sale, in sale order: default Flexi 9900, Flexi at 5M as 500, KitzAlps at
        // 230M as 23000, Heide 13900.
        Assert.Equal(new int?[] { 9900, 500, 23000, 13900 }, prices);
    }

    [Fact]
    public void EighteenHolesTakeOneRoundAndNineHolesHalfARound()
    {
        SellMaxi("31000002");

        // Type "3" takes a whole round: 5 becomes 4.
        Assert.True(_service.BookingAccess("31000002", "3", "Meyer", "Anna", null, "23701002"));
        Assert.Equal(4, Status("31000002").RestRounds);
        // Type "9" takes half a round: 4 becomes 3.5, so rest rounds hold fractions.
        Assert.True(_service.BookingAccess("31000002", "9", "Meyer", "Anna", null, "23701002"));
        Assert.Equal(3.5M, Status("31000002").RestRounds);
        // An empty type filters nothing; with the sale dropped, the two bookings remain in booking
        // order.
        Assert.Equal(new[] { "3", "9" }, _service.GetListData("", 23701002, 31000002, 31000002, DateTime.Today, DateTime.Today)
            .Where(r => r.DataType != "V").Select(r => r.DataType));
    }

    [Fact]
    public void RefusedCardsAllowNoAccess()
    {
        // A number not in stock gives the invalid-card message and no access.
        var unknown = Status("99999999");
        Assert.Equal("Karte ungültig", unknown.Message);
        Assert.False(unknown.IsAccessAllowed);

        // A card in stock but never sold still reports its owner club, yet access and booking are
        // refused.
        var unsold = Status("31000003");
        Assert.False(unsold.ExistSoldData);
        Assert.Equal(43001, unsold.Owner);
        Assert.False(unsold.IsAccessAllowed);
        Assert.False(_service.BookingAccess("31000003", "3", "X", "", null, "23701002"));

        SellMaxi("31000004");
        // Moving ValidUntil into the past makes the status report expiry and refuse access.
        Sql("UPDATE Cards SET ValidUntil = '2020-01-31' WHERE CardNumber = '31000004'");
        var expired = Status("31000004");
        Assert.StartsWith("Karte ist abgelaufen", expired.Message);
        Assert.False(expired.IsAccessAllowed);

        SellMaxi("31000005");
        // With zero rounds both the status and a nine-hole booking are refused.
        Sql("UPDATE Cards SET RestRounds = 0 WHERE CardNumber = '31000005'");
        Assert.False(Status("31000005").IsAccessAllowed);
        Assert.False(_service.BookingAccess("31000005", "9", "Meyer", "Anna", null, "23701002"));

        SellMaxi("31000006");
        // Half a round still allows nine holes but not 18, and an 18-hole booking is refused.
        Sql("UPDATE Cards SET RestRounds = 0.5 WHERE CardNumber = '31000006'");
        var half = Status("31000006");
        Assert.True(half.IsAccessAllowed && half.Is9LochRoundsAllowed);
        Assert.False(half.Is18LochRoundsAllowed);
        Assert.False(_service.BookingAccess("31000006", "3", "Meyer", "Anna", null, "23701002"));

        // The same card, queried for club 47110, is refused with the club message although it has
        // a half round left.
        var otherClub = Status("31000006", club: 47110);
        Assert.False(otherClub.IsAccessAllowed);
        Assert.Equal("Karte wird in Ihrem Club nicht akzeptiert", otherClub.Message);

        // NinerRounds in the Stations table switches nine-hole play off even while the card still
        // has rounds.
        Sql("UPDATE Stations SET NinerRounds = 0");
        Assert.False(Status("31000006").Is9LochRoundsAllowed);
    }

    [Fact]
    public void ChangedCardTakesOverTheDataAndTheOldCardIsClosed()
    {
        SellMaxi("31000007");
        // The booking comes first, so the change moves 4 rounds rather than the fresh 5.
        _service.BookingAccess("31000007", "3", "Meyer", "Anna", null, "23701002");

        // The new number receives the name and the remaining rounds, and the old number is closed.
        Assert.True(_service.ChangeCardData("31000007", "31000008", "23701002").Result);

        var moved = Status("31000008");
        Assert.Equal("Meyer", moved.Name);
        Assert.Equal(4, moved.RestRounds);
        Assert.True(moved.IsAccessAllowed);
        var old = Status("31000007");
        Assert.True(old.IsCardClosed);
        Assert.False(old.IsAccessAllowed);
        // A card that was never sold cannot be changed, and the call returns false.
        Assert.False(_service.ChangeCardData("31000009", "31000010", "23701002").Result);
    }

    [Fact]
    public void CardWithoutNameAsksForOneAndKeepsTheNameBooked()
    {
        // A card sold with an empty last name sets ShowChanger to ask for a name.
        SellMaxi("31000009", lastName: "");
        Assert.True(Status("31000009").ShowChanger);

        // The name and e-mail passed with the booking are stored on the card, so the next status
        // shows them and ShowChanger is false.
        Assert.True(_service.BookingAccess("31000009", "3", "Neu", "Nora", "n@example.org", "23701002"));
        var named = Status("31000009");
        Assert.Equal("Neu", named.Name);
        Assert.Equal("n@example.org", named.Email);
        Assert.False(named.ShowChanger);
    }

    [Fact]
    public void ManualAccessIsBookedOnTheGivenDate()
    {
        SellMaxi("31000010");
        var date = DateTime.Today.AddDays(-3);

        // The manual access is dated three days back and takes a round; the unsold 31000003 is
        // refused.
        Assert.True(_service.SaveManuallAccess("3", "23701002", "31000010", 43001, date, "Meyer", "Anna").Result);
        Assert.False(_service.SaveManuallAccess("3", "23701002", "31000003", 43001, date, "Meyer", "Anna").Result);

        // The range holds only the manual date, so the sale dated today is outside it and one
        // record remains.
        var record = Assert.Single(_service.GetListData("3", 0, null, null, date, date));
        Assert.Equal(date, record.AccessDate.Date);
        Assert.Equal(4, Status("31000010").RestRounds);
    }

    [Fact]
    public void GroupMembersAreBookedUnderTheMandant()
    {
        // A group member has no card; the booking is recorded under the KitzAlps acceptance
        // 43636301 with card number 0.
        Assert.True(_service.BookingAccess(new GroupMember { Name = "Gast 1", IsCustomerChecked = true }, "9", "Gast 1", "", MandantType.KitzAlps));

        // A null type also filters nothing.
        var record = Assert.Single(_service.GetListData(null, 43636301, null, null, DateTime.Today, DateTime.Today));
        Assert.Equal("Gast 1", record.LastName);
        Assert.Equal("9", record.DataType);
        Assert.Equal(0, record.CardNumber);
    }

    [Fact]
    public void ListFiltersByTypeMandantCardsDatesAndClubs()
    {
        SellMaxi("31000001");
        SellMaxi("31000002");
        _service.SellHeideGolfCard("21000001", new Customer { LastName = "Heide" }).Wait();
        _service.BookingAccess("31000002", "3", "", "", null, "23701002");
        // Moves only the sale record of 31000001 to club 43002, so the club filter has a record to
        // find.
        Sql("UPDATE Bookings SET ClubId = 43002 WHERE CardNumber = 31000001");
        var today = DateTime.Today;

        // A blank type and mandant 0 filter nothing, and without club arguments both clubs count:
        // three sales plus one booking give 4.
        Assert.Equal(4, _service.GetListData(" ", 0, null, null, today, today).Count);
        Assert.Single(_service.GetListData("3", 0, null, null, today, today));
        // Acceptance 23701002 keeps the two Maxi sales and the booking and drops the Heide sale.
        Assert.Equal(3, _service.GetListData("", 23701002, null, null, today, today).Count);
        // Mandant -1 matches no record.
        Assert.Empty(_service.GetListData("", -1, null, null, today, today));
        // The card range 31000002 to 31000002 keeps that card's sale and its booking.
        Assert.Equal(2, _service.GetListData("", 0, 31000002, 31000002, today, today).Count);
        Assert.Empty(_service.GetListData("", 0, null, null, today.AddDays(1), today.AddDays(2)));
        // The last two arguments bound the club; 43002 to 43002 leaves only the moved record.
        Assert.Equal(new[] { 31000001 }, _service.GetListData("", 0, null, null, today, today, 43002, 43002).Select(r => r.CardNumber));
    }

    [Fact]
    public void ProductsAreSplitIntoOwnButtonsAndButtonRegion()
    {
        // The flag splits products: for 43636301 both KitzAlps products come with false, while for
        // 23701002 both come with true and none with false.
        var region = _service.GetMeta(43636301, false).Result.ToList();
        Assert.Equal(new[] { "KitzAlps 3", "KitzAlps 5" }, region.Select(m => m.meta1));
        // sellPrice is given in euros here, 230M, whereas listed sale prices are in cents.
        Assert.Equal(230M, region[1].sellPrice);
        Assert.Equal(5, region[1].maxRounds);
        Assert.Equal(43636301, region[1].member);
        Assert.Equal(new[] { "KüstenCard Mini", "KüstenCard Maxi" }, _service.GetMeta(23701002, true).Result.Select(m => m.meta1));
        Assert.Empty(_service.GetMeta(23701002, false).Result);
    }

    [Fact]
    public void NextFreeNumberIsOneNoCardHas()
    {
        // The first free number is 90000001, and selling it moves the next free number to
        // 90000002.
        var first = _service.GetNextFree(23701002).Result;
        Assert.Equal("90000001", first);
        SellMaxi(first);
        Assert.Equal("90000002", _service.GetNextFree(23701002).Result);
        // Asking with another acceptance gives the same number here.
        Assert.Equal("90000002", _service.GetNextFree(43636301).Result);
    }
}
