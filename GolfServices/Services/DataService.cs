/*
 * Keeps the counter's cards, customers, products, mandates, settings and bookings in one SQLite
 * file through Dapper. The constructor builds the connection string and runs the schema script.
 * After that, each member opens its own short-lived connection, and the writing members wrap their
 * statements in a transaction, so nothing reaches the file unless the commit is reached. GetStatus
 * derives what a card allows from its row, the mandates and the station, and Book consults it
 * before taking rounds off. Sales add rounds and write a sale record through the shared customer
 * and record helpers.
 */
using System.Globalization;
using Dapper;
using Microsoft.Data.Sqlite;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Models;

namespace GolfServices.Services
{
    /// <summary>
    /// The data of the counter in one SQLite file. Schema.sql beside the program makes the tables
    /// and the reference rows when the service opens the file. Every call opens its own connection,
    /// so the service may be used from background workers; the async members complete at once.
    /// </summary>
    public class DataService : IDataService
    {
        /// <summary>
        /// Timestamps are stored as text in this form, which sorts chronologically and which
        /// SQLite's date() in GetListData can read.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private readonly string _connectionString;
        /// <summary>
        /// Supplies the ClubId under which sales and live bookings are recorded.
        /// </summary>
        private readonly INavigationController _navigationController;

        public DataService(string databasePath, INavigationController navigationController)
        {
            // Only the data source is set, so every other option keeps the provider's default,
            // including the mode that creates the file when it does not exist.
            _connectionString = new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString();
            _navigationController = navigationController;
            using var connection = Open();
            // The whole script runs each time the service is constructed, so its statements must
            // tolerate an existing database. A missing Schema.sql throws out of the constructor.
            connection.Execute(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")));
        }

        /// <summary>
        /// The caller owns the returned open connection and disposes it with using; no connection
        /// outlives one call.
        /// </summary>
        private SqliteConnection Open()
        {
            var connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }

        #region Reference data

        public Dictionary<string, string> GetAppRefs()
        {
            using var connection = Open();
            // Ordering by rowid before grouping means that when one acceptance has several mandate
            // rows, the reference of the first inserted row wins. Keys are the acceptance numbers
            // as text.
            return connection.Query<(long Acceptance, string AppReference)>("SELECT Acceptance, AppReference FROM Mandates ORDER BY rowid")
                .GroupBy(m => m.Acceptance.ToString())
                .ToDictionary(g => g.Key, g => g.First().AppReference);
        }

        public IEnumerable<Mandate> GetMandates(int clubId)
        {
            using var connection = Open();
            // Acceptance is cast to text for the string property, and every mandate returned is
            // marked active.
            return connection.Query<Mandate>(
                "SELECT CAST(Acceptance AS TEXT) AS Acceptance, Name, Title, 1 AS IsActive FROM Mandates WHERE ClubId = @clubId ORDER BY rowid",
                new { clubId }).ToList();
        }

        /// <summary>
        /// ownButton true gives the products that have their own selling button, false the
        /// products of the button region.
        /// </summary>
        public Task<IEnumerable<MetaRow>> GetMeta(int acceptance, bool ownButton)
        {
            using var connection = Open();
            // The lowercase aliases name the MetaRow members, and prices are cast to REAL before
            // mapping. SQLite yields 1 or 0 for the comparison Product <> '', and the bool is
            // passed as 1 or 0. So true keeps rows with a non-empty Product and false keeps rows
            // with an empty one; a NULL Product matches neither. Rows come cheapest first.
            IEnumerable<MetaRow> rows = connection.Query<MetaRow>(
                "SELECT Meta1 AS meta1, Meta2 AS meta2, Meta3 AS meta3, Acceptance AS member, CAST(RoundPrice AS REAL) AS roundPrice, MaxRounds AS maxRounds, CAST(SellPrice AS REAL) AS sellPrice " +
                "FROM Products WHERE Acceptance = @acceptance AND (Product <> '') = @ownButton ORDER BY SellPrice",
                new { acceptance, ownButton }).ToList();
            return Task.FromResult(rows);
        }

        public Task<IStation> GetStation(int clubId, int acceptance)
        {
            // Only NinerRounds is filled on the returned station.
            IStation station = new Station { NinerRounds = OffersNineHoles(clubId, acceptance) };
            return Task.FromResult(station);
        }

        private bool OffersNineHoles(int clubId, int acceptance)
        {
            using var connection = Open();
            // A missing station row gives null, which is not 1. So nine holes count as offered
            // only when the row exists and holds exactly 1.
            return connection.ExecuteScalar<long?>("SELECT NinerRounds FROM Stations WHERE ClubId = @clubId AND Acceptance = @acceptance",
                new { clubId, acceptance }) == 1;
        }

        public Task SaveSetting(string name, int kasse, object value)
        {
            using var connection = Open();
            // INSERT OR REPLACE replaces a row only where Settings' unique constraint conflicts,
            // so repeated saves overwrite only if the schema keys the table by name and kasse. The
            // value is stored as invariant-culture text, e.g. 1.5 as "1.5" whatever the machine's
            // culture.
            connection.Execute("INSERT OR REPLACE INTO Settings (Name, Kasse, Value) VALUES (@name, @kasse, @value)",
                new { name, kasse, value = Convert.ToString(value, CultureInfo.InvariantCulture) });
            return Task.CompletedTask;
        }

        public Task SaveProtocol(string source, string text)
        {
            using var connection = Open();
            // Local time in DateFormat, so protocol entries sort by time as text.
            connection.Execute("INSERT INTO Protocol (Time, Source, Text) VALUES (@time, @source, @text)",
                new { time = DateTime.Now.ToString(DateFormat), source, text });
            return Task.CompletedTask;
        }

        #endregion

        #region Card status

        /// <summary>
        /// KüstenCard (23701002) and KüstenCard Flexi (23701003) are this program's own cards;
        /// every other acceptance counts as an older card.
        /// </summary>
        public bool IsCardNotFenroLin(CardMetaData card) => card.Acceptance != "23701002" && card.Acceptance != "23701003";

        /// <summary>
        /// A card row together with its customer's names and email; these stay null when the card
        /// has no customer, because of the LEFT JOIN in FindCard.
        /// </summary>
        private class CardRow
        {
            public string CardNumber { get; set; }
            public long Acceptance { get; set; }
            public long? OwnerClub { get; set; }
            public bool Sold { get; set; }
            public bool Closed { get; set; }
            public string ValidUntil { get; set; }
            /// <summary>
            /// Decimal because a nine-hole booking takes half a round, e.g. 3 rounds become 2.5.
            /// </summary>
            public decimal RestRounds { get; set; }
            public long? CustomerId { get; set; }
            public string LastName { get; set; }
            public string FirstName { get; set; }
            public string Email { get; set; }
        }

        private class ProductRow
        {
            public long MaxRounds { get; set; }
            public decimal SellPrice { get; set; }
        }

        /// <summary>
        /// The number and the acceptance together identify a card, so one number may exist under
        /// several acceptances. Gives null when no row matches and throws when more than one does.
        /// </summary>
        private static CardRow FindCard(SqliteConnection connection, string cardNumber, int acceptance) =>
            connection.QuerySingleOrDefault<CardRow>(
                "SELECT c.CardNumber, c.Acceptance, c.OwnerClub, c.Sold, c.Closed, c.ValidUntil, c.RestRounds, c.CustomerId, u.LastName, u.FirstName, u.Email " +
                "FROM Cards c LEFT JOIN Customers u ON u.Id = c.CustomerId WHERE c.CardNumber = @cardNumber AND c.Acceptance = @acceptance",
                new { cardNumber, acceptance });

        public Task<CardStatusResponse> GetCardMetaData(CardMetaData card, bool forSale)
        {
            using var connection = Open();
            // card.Acceptance must be a numeric string, or int.Parse throws before any query runs.
            return Task.FromResult(GetStatus(connection, card.CardNumber, int.Parse(card.Acceptance), card.ClubId, forSale));
        }

        /// <summary>
        /// What the asking club may book on the card: 18 holes need a whole round left, 9 holes half
        /// a round and a station of the club that offers them; the card must be sold, open, valid,
        /// and of a mandant the club accepts. forSale chooses the wording for the selling screen.
        /// </summary>
        private CardStatusResponse GetStatus(SqliteConnection connection, string cardNumber, int acceptance, int clubId, bool forSale)
        {
            // An unknown card gets only a message and its acceptance; no access flag is set.
            var row = FindCard(connection, cardNumber, acceptance);
            if (row == null)
                return new CardStatusResponse { Message = "Karte ungültig", Acceptance = acceptance.ToString() };

            var response = new CardStatusResponse
            {
                Owner = (int?)row.OwnerClub,
                Acceptance = acceptance.ToString(),
                IsCardClosed = row.Closed,
                ExistSoldData = row.Sold
            };
            // An unsold card stops here without customer data or access. On the selling screen
            // this is the case that allows a sale.
            if (!row.Sold)
            {
                response.Message = forSale ? "Karte kann verkauft werden" : "Karte ist nicht verkauft";
                return response;
            }

            response.Name = row.LastName;
            response.FirstName = row.FirstName;
            response.Email = row.Email;
            response.RestRounds = row.RestRounds;
            // The changer is offered when a sold card has no last name, e.g. no customer attached.
            response.ShowChanger = string.IsNullOrWhiteSpace(row.LastName);

            // ValidUntil must be a yyyy-MM-dd string, as Sell writes it and ChangeCardData copies
            // it; a null or any other form throws here.
            var validUntil = DateTime.ParseExact(row.ValidUntil, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            var accepted = connection.ExecuteScalar<long>("SELECT COUNT(*) FROM Mandates WHERE Acceptance = @acceptance AND ClubId = @clubId",
                new { acceptance, clubId }) > 0;
            // Only the first failing check is reported, in this order: closed, expired, not
            // accepted, no rounds. A card valid until today still passes, because expiry needs a
            // date before today.
            if (row.Closed)
                response.Message = "Karte ist gesperrt";
            else if (validUntil < DateTime.Today)
                response.Message = $"Karte ist abgelaufen am {validUntil:dd.MM.yyyy}";
            else if (!accepted)
                response.Message = "Karte wird in Ihrem Club nicht akzeptiert";
            else if (row.RestRounds <= 0)
                response.Message = "Keine Runden mehr verfügbar";
            else
                response.Message = forSale ? "Karte ist schon verkauft" : $"Restrunden: {row.RestRounds:0.#}";

            // Example: an open, valid, accepted card with 0.5 rounds left allows access and nine
            // holes if the station offers them, but not 18 holes, which need 1. With 0.3 left,
            // nine holes are refused too.
            response.IsAccessAllowed = !row.Closed && validUntil >= DateTime.Today && accepted && row.RestRounds > 0;
            response.Is18LochRoundsAllowed = response.IsAccessAllowed && row.RestRounds >= 1;
            // OffersNineHoles opens a second connection, and the && order runs it only when the
            // other conditions already hold.
            response.Is9LochRoundsAllowed = response.IsAccessAllowed && row.RestRounds >= 0.5M && OffersNineHoles(clubId, acceptance);
            return response;
        }

        public Task<ICustomer> GetCustomerByCard(string cardNumber, MandantType mandant)
        {
            using var connection = Open();
            // The inner join means an unknown card, or one without a customer, yields an empty
            // Customer rather than null.
            ICustomer customer = connection.QuerySingleOrDefault<Customer>(
                "SELECT u.Id, u.LastName, u.FirstName FROM Cards c JOIN Customers u ON u.Id = c.CustomerId WHERE c.CardNumber = @cardNumber AND c.Acceptance = @acceptance",
                new { cardNumber, acceptance = mandant.Value }) ?? new Customer();
            return Task.FromResult(customer);
        }

        public Task<ICard> GetCard(string cardNumber, MandantType mandant)
        {
            using var connection = Open();
            // Unlike GetCustomerByCard, an unknown card gives null here.
            ICard card = connection.QuerySingleOrDefault<Card>(
                "SELECT CardNumber, CAST(Acceptance AS TEXT) AS Acceptance FROM Cards WHERE CardNumber = @cardNumber AND Acceptance = @acceptance",
                new { cardNumber, acceptance = mandant.Value });
            return Task.FromResult(card);
        }

        /// <summary>
        /// A number for a virtual card: eight digits from 90000001 on that no card has, of any
        /// acceptance.
        /// </summary>
        public Task<string> GetNextFree(int acceptance)
        {
            using var connection = Open();
            // Takes the highest number at or above '90000000' (compared as text, then cast to
            // integer) and adds one. With none yet the result is 90000001, and D8 pads it to eight
            // digits.
            var next = connection.ExecuteScalar<long>(
                "SELECT COALESCE(MAX(CAST(CardNumber AS INTEGER)), 90000000) + 1 FROM Cards WHERE CardNumber >= '90000000'");
            return Task.FromResult(next.ToString("D8"));
        }

        /// <summary>
        /// The new card takes over the old card's customer, rounds and validity; the old card is closed.
        /// </summary>
        public Task<bool> ChangeCardData(string oldCard, string newCard, string acceptance)
        {
            using var connection = Open();
            using var transaction = connection.BeginTransaction();
            // Among sold rows with the old number, a row under the given acceptance sorts first,
            // because the comparison yields 1; otherwise another acceptance's card is taken. When
            // none is found, false is returned and the uncommitted transaction writes nothing.
            var old = connection.QueryFirstOrDefault<CardRow>(
                "SELECT * FROM Cards WHERE CardNumber = @oldCard AND Sold = 1 ORDER BY Acceptance = @acceptance DESC", new { oldCard, acceptance }, transaction);
            if (old == null)
                return Task.FromResult(false);
            // The new card row is created if missing and left alone if present, so the UPDATE
            // below always has a row to fill.
            connection.Execute("INSERT OR IGNORE INTO Cards (CardNumber, Acceptance) VALUES (@newCard, @acceptance)", new { newCard, acceptance }, transaction);
            connection.Execute(
                "UPDATE Cards SET Sold = 1, OwnerClub = @OwnerClub, CustomerId = @CustomerId, RestRounds = @RestRounds, ValidUntil = @ValidUntil " +
                "WHERE CardNumber = @newCard AND Acceptance = @acceptance",
                new { old.OwnerClub, old.CustomerId, old.RestRounds, old.ValidUntil, newCard, acceptance }, transaction);
            // The old card is addressed by its own acceptance, which may differ from the new
            // card's. Its rounds are zeroed so they exist only on the new card.
            connection.Execute("UPDATE Cards SET Closed = 1, RestRounds = 0 WHERE CardNumber = @CardNumber AND Acceptance = @Acceptance",
                new { old.CardNumber, old.Acceptance }, transaction);
            transaction.Commit();
            return Task.FromResult(true);
        }

        #endregion

        #region Sales

        /// <summary>
        /// Each wrapper fixes the mandant and the Product name whose row supplies the default
        /// rounds and price.
        /// </summary>
        public Task<(bool, string)> SellFenroLinMini(string cardNumber, ICustomer customer) => Sell(cardNumber, customer, MandantType.FenroLin, "Mini");

        public Task<(bool, string)> SellFenroLinMaxi(string cardNumber, ICustomer customer) => Sell(cardNumber, customer, MandantType.FenroLin, "Maxi");

        public Task<(bool, string)> SellHeideGolfCard(string cardNumber, ICustomer customer) => Sell(cardNumber, customer, MandantType.HeideCard, "Heide");

        /// <summary>
        /// Without rounds and price the Flexi product's are taken.
        /// </summary>
        public Task<(bool, string)> SellFenroLinFlexi(string cardNumber, ICustomer customer, int? rounds = null, decimal? price = null) =>
            Sell(cardNumber, customer, MandantType.FenroLinFlexi, "Flexi", rounds, price);

        /// <summary>
        /// The rounds are those of the KitzAlps product sold at this price.
        /// </summary>
        public Task<(bool, string)> SellKitzAlpsCard(string cardNumber, ICustomer customer, decimal price) =>
            Sell(cardNumber, customer, MandantType.KitzAlps, "", null, price);

        /// <summary>
        /// Stores the customer, sells the card to it by the selling club for one year with the
        /// product's rounds, writes the sale record "V" and returns a new 4-digit PIN.
        /// </summary>
        private Task<(bool, string)> Sell(string cardNumber, ICustomer customer, MandantType mandant, string product, int? rounds = null, decimal? price = null)
        {
            // Nothing is written for a missing customer or a blank number; false with an empty PIN
            // reports the failure.
            if (customer == null || string.IsNullOrWhiteSpace(cardNumber))
                return Task.FromResult((false, string.Empty));
            using var connection = Open();
            using var transaction = connection.BeginTransaction();
            // Without a price, the first row with this product name matches; with a price, only a
            // row at exactly that price does. This is how a sale with a blank product name finds
            // its rounds.
            var productRow = connection.QueryFirstOrDefault<ProductRow>(
                "SELECT MaxRounds, SellPrice FROM Products WHERE Acceptance = @acceptance AND Product = @product AND (@price IS NULL OR SellPrice = @price)",
                new { acceptance = mandant.Value, product, price }, transaction);
            // Explicit rounds and price take precedence. With no product row both fall back to 0,
            // and the card is still sold.
            var soldRounds = rounds ?? (int)(productRow?.MaxRounds ?? 0);
            var soldPrice = price ?? productRow?.SellPrice ?? 0;

            var card = FindCard(connection, cardNumber, mandant.Value);
            // A closed card cannot be sold again. An unknown card is allowed, because it is
            // created below.
            if (card?.Closed == true)
                return Task.FromResult((false, string.Empty));
            // The customer's own id is used first, else the card's current customer is updated,
            // else a new customer is inserted. Email is passed as null, so a stored email is kept.
            var customerId = StoreCustomer(connection, transaction, customer.Id > 0 ? customer.Id : card?.CustomerId, customer.LastName, customer.FirstName, null);
            // The id is written back when the caller passed the concrete Customer, so later calls
            // with that object update it rather than add another.
            if (customer is Customer stored)
                stored.Id = (int)customerId;

            // A number from 0 to 9999, padded to four digits, e.g. 42 gives "0042".
            var pin = Random.Shared.Next(0, 10000).ToString("D4");
            connection.Execute("INSERT OR IGNORE INTO Cards (CardNumber, Acceptance) VALUES (@cardNumber, @acceptance)",
                new { cardNumber, acceptance = mandant.Value }, transaction);
            // Rounds are added to those left only on an already sold card, e.g. 2.5 plus 10 gives
            // 12.5; an unsold card gets just the sold rounds. Each sale restarts validity at one
            // year from today and replaces the PIN.
            connection.Execute(
                "UPDATE Cards SET RestRounds = (CASE WHEN Sold = 1 THEN RestRounds ELSE 0 END) + @soldRounds, Sold = 1, OwnerClub = @club, CustomerId = @customerId, " +
                "ValidUntil = @validUntil, Pin = @pin WHERE CardNumber = @cardNumber AND Acceptance = @acceptance",
                new { soldRounds, club = _navigationController.ClubId, customerId, validUntil = DateTime.Today.AddYears(1).ToString("yyyy-MM-dd"), pin, cardNumber, acceptance = mandant.Value },
                transaction);
            // The price is stored in whole cents, e.g. 24.50 becomes 2450.
            InsertRecord(connection, transaction, cardNumber, mandant.Value, "V", _navigationController.ClubId, DateTime.Now,
                (int)Math.Round(soldPrice * 100), customer.LastName, customer.FirstName);
            transaction.Commit();
            return Task.FromResult((true, pin));
        }

        /// <summary>
        /// Updates the customer with the given id, or adds one; returns its id.
        /// </summary>
        private static long StoreCustomer(SqliteConnection connection, SqliteTransaction transaction, long? id, string lastName, string firstName, string email)
        {
            // The pattern rejects both null and ids of zero or below; these fall through to an
            // insert.
            if (id is > 0)
            {
                connection.Execute("UPDATE Customers SET LastName = @lastName, FirstName = @firstName, Email = COALESCE(@email, Email) WHERE Id = @id",
                    new { lastName, firstName, email, id }, transaction);
                return id.Value;
            }
            // Both statements run in one command on this connection, so last_insert_rowid returns
            // the id of this insert.
            return connection.ExecuteScalar<long>("INSERT INTO Customers (LastName, FirstName, Email) VALUES (@lastName, @firstName, @email); SELECT last_insert_rowid();",
                new { lastName, firstName, email }, transaction);
        }

        private static void InsertRecord(SqliteConnection connection, SqliteTransaction transaction, string cardNumber, int acceptance, string sa, int clubId,
            DateTime date, int? price, string lastName, string firstName)
        {
            // The card number is stored as an integer and is null for group players. A non-numeric
            // number makes long.Parse throw before the caller commits.
            connection.Execute(
                "INSERT INTO Bookings (CardNumber, Acceptance, SA, ClubId, AccessDate, Price, LastName, FirstName) " +
                "VALUES (@cardNumber, @acceptance, @sa, @clubId, @date, @price, @lastName, @firstName)",
                new { cardNumber = cardNumber == null ? (long?)null : long.Parse(cardNumber), acceptance, sa, clubId, date = date.ToString(DateFormat), price, lastName, firstName },
                transaction);
        }

        #endregion

        #region Bookings

        /// <summary>
        /// "3" takes one round, "9" half a round, for the asking club now.
        /// </summary>
        public bool BookingAccess(string cardNumber, string cmdType, string name, string firstName, string email, string acceptance) =>
            Book(cardNumber, int.Parse(acceptance), cmdType, _navigationController.ClubId, DateTime.Now, name, firstName, email);

        /// <summary>
        /// A player of a group: one record under the mandant, without a card.
        /// </summary>
        public bool BookingAccess(GroupMember member, string cmdType, string name, string firstName, MandantType mandant)
        {
            // No card status is checked and no rounds are taken; the record has no card number and
            // no price.
            using var connection = Open();
            using var transaction = connection.BeginTransaction();
            InsertRecord(connection, transaction, null, mandant.Value, cmdType, _navigationController.ClubId, DateTime.Now, null, name, firstName);
            transaction.Commit();
            return true;
        }

        /// <summary>
        /// Unlike BookingAccess, the club and the date come from the caller, so a record can carry
        /// another day.
        /// </summary>
        public Task<bool> SaveManuallAccess(string sa, string mandant, string cardNumber, int clubId, DateTime date, string lastName, string firstName) =>
            Task.FromResult(Book(cardNumber, int.Parse(mandant), sa, clubId, date, lastName, firstName, null));

        /// <summary>
        /// Books a round when the card status allows it; names given for a card without a name
        /// are stored with its customer.
        /// </summary>
        private bool Book(string cardNumber, int acceptance, string sa, int clubId, DateTime date, string lastName, string firstName, string email)
        {
            using var connection = Open();
            // Status is read before any transaction is opened, so a refused booking writes
            // nothing.
            var status = GetStatus(connection, cardNumber, acceptance, clubId, false);
            // Only SA "3" and "9" take rounds, and only when the status allows that length. Any
            // other type, or a refusal, gives 0 and nothing is booked.
            var rounds = sa switch
            {
                "3" when status.Is18LochRoundsAllowed => 1M,
                "9" when status.Is9LochRoundsAllowed => 0.5M,
                _ => 0M
            };
            if (rounds == 0)
                return false;

            using var transaction = connection.BeginTransaction();
            // A card without a stored name takes the given names, updating or creating its
            // customer. Otherwise the stored names replace the given ones in the record.
            if (string.IsNullOrWhiteSpace(status.Name) && !string.IsNullOrWhiteSpace(lastName))
            {
                var card = FindCard(connection, cardNumber, acceptance);
                var customerId = StoreCustomer(connection, transaction, card.CustomerId, lastName, firstName, email);
                connection.Execute("UPDATE Cards SET CustomerId = @customerId WHERE CardNumber = @cardNumber AND Acceptance = @acceptance",
                    new { customerId, cardNumber, acceptance }, transaction);
            }
            else
            {
                lastName = status.Name;
                firstName = status.FirstName;
            }
            // Example: 2.5 rounds left and a nine-hole booking leave 2.
            connection.Execute("UPDATE Cards SET RestRounds = RestRounds - @rounds WHERE CardNumber = @cardNumber AND Acceptance = @acceptance",
                new { rounds, cardNumber, acceptance }, transaction);
            InsertRecord(connection, transaction, cardNumber, acceptance, sa, clubId, date, null, lastName, firstName);
            transaction.Commit();
            return true;
        }

        /// <summary>
        /// The records in the bounds; a blank record type, mandant 0 and an empty bound mean all.
        /// </summary>
        public List<IData> GetListData(string filterName, int mandant, int? cardNumberStart, int? cardNumberEnd, DateTime dateStart, DateTime dateEnd,
            int? clubStart = null, int? clubEnd = null)
        {
            using var connection = Open();
            // Group records without a card are listed with card number 0. Both date bounds are
            // inclusive whole days, because only the day part of AccessDate is compared as
            // yyyy-MM-dd text.
            return connection.Query<Data>(
                "SELECT COALESCE(CardNumber, 0) AS CardNumber, Acceptance, SA AS DataType, LastName, FirstName, ClubId AS ClubID, AccessDate, Price FROM Bookings " +
                "WHERE (COALESCE(@filterName, '') = '' OR SA = @filterName) AND (@mandant = 0 OR Acceptance = @mandant) " +
                "AND (@cardNumberStart IS NULL OR CardNumber >= @cardNumberStart) AND (@cardNumberEnd IS NULL OR CardNumber <= @cardNumberEnd) " +
                "AND date(AccessDate) BETWEEN @dateStart AND @dateEnd " +
                "AND (@clubStart IS NULL OR ClubId >= @clubStart) AND (@clubEnd IS NULL OR ClubId <= @clubEnd) ORDER BY AccessDate, Id",
                new
                {
                    filterName = filterName?.Trim(), mandant, cardNumberStart, cardNumberEnd,
                    dateStart = dateStart.ToString("yyyy-MM-dd"), dateEnd = dateEnd.ToString("yyyy-MM-dd"), clubStart, clubEnd
                }).Cast<IData>().ToList();
        }

        #endregion
    }
}
