/*
 * Contracts for the views, view models and services of all modules, so the modules depend on
 * SystemCard.Base instead of on each other. View models hold their View, and those placed in a
 * scoped region receive a ScopedRegionManager for their inner regions. INavigationController is
 * the shared state. IDataService covers mandates, card status, sales, bookings and record lists.
 * ITerminalReader reads a card from the terminal.
 */
using System.Windows;
using Microsoft.Extensions.Configuration;
using Prism.Navigation.Regions;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Models;
using SystemCard.Base.Regions;

namespace SystemCard.Base
{
    public interface IShellView : IView
    {
    }
}

namespace SystemCard.Base.Interfaces
{
    #region Views and view models

    public interface IShellViewModel : IViewModelFirst
    {
        /// <summary>
        /// Settable so that navigation driven by events can check the register button.
        /// </summary>
        bool IsRegisterChecked { get; set; }
        /// <summary>
        /// Also changed by SetMandantLabelEvent through the shell's handler.
        /// </summary>
        string MandantLabel { get; set; }
    }

    public interface IRegisterViewModel : IViewModelFirst
    {
        /// <summary>
        /// ShellViewModel sets this after the view is added to the main region, so it is still
        /// unset while the constructor runs.
        /// </summary>
        IRegionManager ScopedRegionManager { get; set; }
        void ShowMessage(string msg);
    }

    public interface IRegisterView : IView
    {
    }

    public interface IManualBookViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
    }

    public interface IManualBookView : IView
    {
    }

    public interface IChangeFenroLinViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
    }

    public interface IOversightViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
        int Acceptance { get; set; }
        int CardNumber { get; set; }
        void ExecuteFilterExecute();
    }

    /// <summary>
    /// Same members as ISingleMandatViewModel, but a separate type, so the container resolves
    /// entries of the two lists apart.
    /// </summary>
    public interface ISingleMandantBookViewModel : IViewModelFirst
    {
        string Acceptance { get; set; }
        string Name { get; set; }
        string Path { get; set; }
        void SelectMandateExecute();
    }

    public interface ISingleMandantBookView : IView
    {
    }

    public interface IGroupBookingViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
    }

    public interface IGroupBookingView : IView
    {
    }

    public interface IMandatViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
        void SelectMandantExecute(object mandantObj);
    }

    public interface IMandatView : IView
    {
    }

    public interface ISingleMandatViewModel : IViewModelFirst
    {
        string Acceptance { get; set; }
        string Name { get; set; }
        string Path { get; set; }
        void SelectMandateExecute();
    }

    public interface ISingleMandatView : IView
    {
    }

    public interface ISellingViewModel : IViewModelFirst
    {
        /// <summary>
        /// The only nullable ScopedRegionManager among these interfaces; it stays null until the
        /// shell hands over the scoped manager.
        /// </summary>
        IRegionManager? ScopedRegionManager { get; set; }
        void SellFenroLinMini();
        void SellFenroLinMaxi();
        void SellFenroLinFlexi();
        void SellHeideGolfCard();
        void GetVirtualCard(object cardNumber);
    }

    public interface ISellingView : IView
    {
    }

    public interface ISellingButtonRegionViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
        /// <summary>
        /// Takes the acceptance as a string, the form MandantType.Acceptance gives.
        /// </summary>
        Task InitializeAsync(string acceptance);
    }

    public interface ISellingButtonRegionView : IView
    {
    }

    public interface IStatisticViewModel : IViewModelFirst
    {
        IRegionManager ScopedRegionManager { get; set; }
    }

    public interface IStatisticView : IView
    {
    }

    #endregion

    #region Services and data

    /// <summary>
    /// The shared state of the program (one instance).
    /// </summary>
    public interface INavigationController
    {
        /// <summary>
        /// Get-only here, so after App sets them at startup no consumer can change them through the
        /// interface.
        /// </summary>
        int ClubId { get; }
        int Kasse { get; }
        int Baudrate { get; }
        string Port { get; set; }
        bool Is9RoundsAllowed { get; }
        ITerminalReader TerminalService { get; set; }
        SmartCardManager SmartCardManager { get; }
        IConfigurationRoot ConfigurationRoot { get; set; }
        Thread MainThread { get; set; }
        string StartAction { get; set; }
        MandantType Mandant { get; set; }
        /// <summary>
        /// Each entry pairs the acceptance as an int with the mandate, whose Acceptance is the same
        /// number as a string.
        /// </summary>
        List<(int, Mandate)> MandantenList { get; }
        string OldCard { get; set; }
        string OldAcceptance { get; set; }
        MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton button, MessageBoxImage icon);
    }

    public interface IDataService
    {
        Dictionary<string, string> GetAppRefs();
        Task SaveSetting(string name, int kasse, object value);
        Task SaveProtocol(string source, string text);
        IEnumerable<Mandate> GetMandates(int clubId);
        Task<IEnumerable<MetaRow>> GetMeta(int acceptance, bool ownButton);
        Task<IStation> GetStation(int clubId, int acceptance);
        bool IsCardNotFenroLin(CardMetaData card);
        /// <summary>
        /// The same call serves both a sale check and a plain status check, chosen by forSale.
        /// </summary>
        Task<CardStatusResponse> GetCardMetaData(CardMetaData card, bool forSale);
        Task<bool> ChangeCardData(string oldCard, string newCard, string acceptance);
        Task<string> GetNextFree(int acceptance);
        Task<ICustomer> GetCustomerByCard(string cardNumber, MandantType mandant);
        Task<ICard> GetCard(string cardNumber, MandantType mandant);
        /// <summary>
        /// Each sale returns a success flag and a message text; only the Flexi sale takes optional
        /// rounds and price.
        /// </summary>
        Task<(bool, string)> SellFenroLinFlexi(string cardNumber, ICustomer customer, int? rounds = null, decimal? price = null);
        Task<(bool, string)> SellFenroLinMaxi(string cardNumber, ICustomer customer);
        Task<(bool, string)> SellFenroLinMini(string cardNumber, ICustomer customer);
        Task<(bool, string)> SellHeideGolfCard(string cardNumber, ICustomer customer);
        Task<(bool, string)> SellKitzAlpsCard(string cardNumber, ICustomer customer, decimal price);
        Task<bool> SaveManuallAccess(string sa, string mandant, string cardNumber, int clubId, DateTime date, string lastName, string firstName);
        /// <summary>
        /// Two overloads: one books by card number and acceptance string, the other by group member
        /// and MandantType.
        /// </summary>
        bool BookingAccess(string cardNumber, string cmdType, string name, string firstName, string email, string acceptance);
        bool BookingAccess(GroupMember member, string cmdType, string name, string firstName, MandantType mandant);
        /// <summary>
        /// The card and club ranges are optional; the date range is required.
        /// </summary>
        List<IData> GetListData(string filterName, int mandant, int? cardNumberStart, int? cardNumberEnd, DateTime dateStart, DateTime dateEnd, int? clubStart = null, int? clubEnd = null);
    }

    public interface ITerminalReader
    {
        string CurrentTerminal { get; set; }
        /// <summary>
        /// Returns whether the reader on the given port and baud rate could be initialized.
        /// </summary>
        bool InitializeReader(string port, int baudrate);
        /// <summary>
        /// Null when no card can be read.
        /// </summary>
        CardMetaData GetCardMetaData();
    }

    public interface ICustomer
    {
        /// <summary>
        /// Get-only through the interface; only the names can be changed by callers.
        /// </summary>
        int Id { get; }
        string FirstName { get; set; }
        string LastName { get; set; }
    }

    /// <summary>
    /// A booking or sale record (also a stored receipt). Price is in hundredths.
    /// </summary>
    public interface IData
    {
        int CardNumber { get; set; }
        int Acceptance { get; set; }
        string DataType { get; set; }
        string LastName { get; set; }
        string FirstName { get; set; }
        int ClubID { get; set; }
        DateTime AccessDate { get; set; }
        int? Price { get; set; }
        string Remarks { get; set; }
    }

    public interface IStation
    {
        /// <summary>
        /// Nullable, so an unset value is distinct from false.
        /// </summary>
        bool? NinerRounds { get; }
    }

    /// <summary>
    /// No members, so an ICard from GetCard carries nothing readable without a cast.
    /// </summary>
    public interface ICard
    {
    }

    #endregion
}
