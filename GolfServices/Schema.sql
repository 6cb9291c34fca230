-- Tables of the data file, made when missing, and the reference rows of the demo club 43001.
-- Money is stored in euros in Products and in hundredths in Bookings.Price.

CREATE TABLE IF NOT EXISTS Mandates (
    Acceptance   INTEGER NOT NULL,
    ClubId       INTEGER NOT NULL,
    Name         TEXT    NOT NULL,
    Title        TEXT,
    AppReference TEXT,
    PRIMARY KEY (Acceptance, ClubId)
);

CREATE TABLE IF NOT EXISTS Stations (
    ClubId      INTEGER NOT NULL,
    Acceptance  INTEGER NOT NULL,
    NinerRounds INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (ClubId, Acceptance)
);

-- Product: the selling button that sells it (Mini, Maxi, Flexi, Heide); empty for the products
-- of the button region. Meta1..3 are the button texts.
CREATE TABLE IF NOT EXISTS Products (
    Acceptance INTEGER NOT NULL,
    Product    TEXT    NOT NULL,
    Meta1      TEXT,
    Meta2      TEXT,
    Meta3      TEXT,
    RoundPrice NUMERIC NOT NULL DEFAULT 0,
    MaxRounds  INTEGER NOT NULL DEFAULT 0,
    SellPrice  NUMERIC NOT NULL DEFAULT 0,
    PRIMARY KEY (Acceptance, Product, SellPrice)
);

CREATE TABLE IF NOT EXISTS Customers (
    Id        INTEGER PRIMARY KEY AUTOINCREMENT,
    LastName  TEXT,
    FirstName TEXT,
    Email     TEXT
);

CREATE TABLE IF NOT EXISTS Cards (
    CardNumber TEXT    NOT NULL,
    Acceptance INTEGER NOT NULL,
    OwnerClub  INTEGER,
    Sold       INTEGER NOT NULL DEFAULT 0,
    Closed     INTEGER NOT NULL DEFAULT 0,
    ValidUntil TEXT,
    RestRounds NUMERIC NOT NULL DEFAULT 0,
    CustomerId INTEGER REFERENCES Customers (Id),
    Pin        TEXT,
    PRIMARY KEY (CardNumber, Acceptance)
);

-- SA: 3 = 18 holes, 9 = 9 holes, V = sale.
CREATE TABLE IF NOT EXISTS Bookings (
    Id         INTEGER PRIMARY KEY AUTOINCREMENT,
    CardNumber INTEGER,
    Acceptance INTEGER NOT NULL,
    SA         TEXT    NOT NULL,
    ClubId     INTEGER NOT NULL,
    AccessDate TEXT    NOT NULL,
    Price      INTEGER,
    LastName   TEXT,
    FirstName  TEXT
);

CREATE TABLE IF NOT EXISTS Settings (
    Name  TEXT    NOT NULL,
    Kasse INTEGER NOT NULL,
    Value TEXT,
    PRIMARY KEY (Name, Kasse)
);

CREATE TABLE IF NOT EXISTS Protocol (
    Id     INTEGER PRIMARY KEY AUTOINCREMENT,
    Time   TEXT NOT NULL,
    Source TEXT,
    Text   TEXT
);

INSERT OR IGNORE INTO Mandates (Acceptance, ClubId, Name, Title, AppReference) VALUES
    (23701002, 43001, 'KüstenCard', 'KüstenCard', '57120001'),
    (23701003, 43001, 'KüstenCard Flexi', 'KüstenCard Flexi', '57130001'),
    (21379010, 43001, 'Heide-Golf-Card', 'Heide-Golf-Card', '30930001'),
    (43636301, 43001, 'KitzAlps', 'KitzAlps', '30910001');

INSERT OR IGNORE INTO Stations (ClubId, Acceptance, NinerRounds) VALUES
    (43001, 23701002, 1),
    (43001, 23701003, 1),
    (43001, 21379010, 1),
    (43001, 43636301, 1);

INSERT OR IGNORE INTO Products (Acceptance, Product, Meta1, Meta2, Meta3, RoundPrice, MaxRounds, SellPrice) VALUES
    (23701002, 'Mini', 'KüstenCard Mini', '3 x 18-Loch', '119 €', 39.67, 3, 119),
    (23701002, 'Maxi', 'KüstenCard Maxi', '5 x 18-Loch', '185 €', 37, 5, 185),
    (23701003, 'Flexi', 'KüstenCard Flexi', '3 x 18-Loch', '99 €', 33, 3, 99),
    (21379010, 'Heide', 'Heide-Golf-Card', '4 x 18-Loch', '139 €', 34.75, 4, 139),
    (43636301, '', 'KitzAlps 3', '3 x 18-Loch', '150 €', 50, 3, 150),
    (43636301, '', 'KitzAlps 5', '5 x 18-Loch', '230 €', 46, 5, 230);

-- A stock of unsold cards of the demo club, ten of each mandant (Flexi numbers begin with 32).
WITH RECURSIVE Numbers (N) AS (SELECT 1 UNION ALL SELECT N + 1 FROM Numbers WHERE N < 10)
INSERT OR IGNORE INTO Cards (CardNumber, Acceptance, OwnerClub)
SELECT printf('%08d', Start + N), Acceptance, 43001
FROM Numbers,
     (SELECT 31000000 AS Start, 23701002 AS Acceptance
      UNION ALL SELECT 32000000, 23701003
      UNION ALL SELECT 21000000, 21379010
      UNION ALL SELECT 43000000, 43636301);
