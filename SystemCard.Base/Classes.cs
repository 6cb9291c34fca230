/*
 * Plain data types shared across modules: card readings, the data service's card status, mandates,
 * commission groups, customers, booking records and stations. It also holds NavigationController,
 * the shared state object that App fills from configuration and registers as one instance. The
 * models namespace adds the product rows GetMeta returns and the members of a group booking.
 */
using System.Windows;
using Microsoft.Extensions.Configuration;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Models;

namespace SystemCard.Base.Classes
{
    /// <summary>
    /// What a reader (or a typed number) tells about a card.
    /// </summary>
    public class CardMetaData
    {
        /// <summary>
        /// Strings keep leading zeros, so the card number 00001234 stays eight characters.
        /// </summary>
        public string Acceptance { get; set; }
        public string CardNumber { get; set; }
        public int ClubId { get; set; }
        public string CountryCode { get; set; }
    }

    /// <summary>
    /// The data service's answer on a card: sale, owner and what may be booked.
    /// </summary>
    public class CardStatusResponse
    {
        public int? Owner { get; set; }
        public bool ExistSoldData { get; set; }
        public string Message { get; set; }
        public string Name { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string Acceptance { get; set; }
        public bool IsCardClosed { get; set; }
        public bool Is18LochRoundsAllowed { get; set; }
        public bool Is9LochRoundsAllowed { get; set; }
        public bool IsAccessAllowed { get; set; }
        public bool ShowChanger { get; set; }
        /// <summary>
        /// Nullable, so a missing value is distinct from zero rounds left.
        /// </summary>
        public decimal? RestRounds { get; set; }
    }

    public class Mandate
    {
        public string Acceptance { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class CommissionGroupContainer
    {
        public string GroupName { get; set; }
        /// <summary>
        /// Starts as an empty list, so members can be added without a null check.
        /// </summary>
        public List<GroupMember> Groups { get; set; } = new();
    }

    public class Customer : ICustomer
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class Data : IData
    {
        /// <summary>
        /// Card number and acceptance are ints here, unlike in CardMetaData and Card, so leading
        /// zeros cannot be kept.
        /// </summary>
        public int CardNumber { get; set; }
        public int Acceptance { get; set; }
        public string DataType { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int ClubID { get; set; }
        public DateTime AccessDate { get; set; }
        public int? Price { get; set; }
        public string Remarks { get; set; }
    }

    public class Station : IStation
    {
        public bool? NinerRounds { get; set; }
    }

    /// <summary>
    /// ICard declares no members, so code holding an ICard must cast to Card to read these
    /// properties.
    /// </summary>
    public class Card : ICard
    {
        public string CardNumber { get; set; }
        public string Acceptance { get; set; }
    }

    /// <summary>
    /// The shared state of the program, filled at start.
    /// </summary>
    public class NavigationController : INavigationController
    {
        /// <summary>
        /// Set once by App from configuration; the interface exposes ClubId, Kasse and Baudrate as
        /// get-only.
        /// </summary>
        public int ClubId { get; set; }
        public int Kasse { get; set; }
        public int Baudrate { get; set; }
        public string Port { get; set; }
        public bool Is9RoundsAllowed { get; set; }
        public ITerminalReader TerminalService { get; set; }
        /// <summary>
        /// Created with the controller and never replaced, so all modules share one
        /// SmartCardManager and its one presence poll.
        /// </summary>
        public SmartCardManager SmartCardManager { get; } = new();
        public IConfigurationRoot ConfigurationRoot { get; set; }
        public Thread MainThread { get; set; }
        public string StartAction { get; set; }
        /// <summary>
        /// Defaults to FenroLin until App replaces it with the first configured mandate that
        /// MandantType knows.
        /// </summary>
        public MandantType Mandant { get; set; } = MandantType.FenroLin;
        /// <summary>
        /// Pairs each mandate with its acceptance parsed as an int, in the order GetMandates
        /// returned them; duplicates are kept.
        /// </summary>
        public List<(int, Mandate)> MandantenList { get; } = new();
        public string OldCard { get; set; }
        public string OldAcceptance { get; set; }

        /// <summary>
        /// Lets any holder of INavigationController ask the user; the call blocks until the box is
        /// closed.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon) =>
            MessageBox.Show(text, caption, button, icon);
    }
}

namespace SystemCard.Base.Models
{
    /// <summary>
    /// One product of a mandant as GetMeta returns it: the button texts, the round price, the
    /// rounds and the sell price.
    /// </summary>
    public class MetaRow
    {
        public string meta1 { get; set; }
        public string meta2 { get; set; }
        public string meta3 { get; set; }
        public int member { get; set; }
        public decimal roundPrice { get; set; }
        public int maxRounds { get; set; }
        public decimal sellPrice { get; set; }
    }

    /// <summary>
    /// One player of a group booking.
    /// </summary>
    public class GroupMember
    {
        public string Name { get; set; }
        public bool IsCustomerChecked { get; set; }
    }
}
