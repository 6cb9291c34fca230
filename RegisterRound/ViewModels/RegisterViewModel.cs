/*
 * Runs a card-registration screen that reads a card, checks it with the data service and books
 * rounds on it. A read can start from a terminal insert event, from the read command, from an
 * eight-character typed CardNumber, or from a 13-character EanCode. Each of these ends up in
 * CardInserted. Concurrent reads are held off by the _indexLock gate, the _cardStatusInserted flag
 * under _insertLock, and unsubscribing from CardInsertedEvent. Refusal and error paths clear all
 * three, but a read that passes every check leaves them set until CardEjected runs. Results go to
 * the message-control region through EnterNewCardEvent while _openDialog is false. Booking runs
 * through the round dialog or a BackgroundWorker, and follow-up screens replace this view in the
 * main region.
 */
using ConverterLibrary.Converters;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using RegisterRound.Events;
using RegisterRound.Views;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Ardalis.SmartEnum;

using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

using IContainerProvider = Prism.Ioc.IContainerProvider;
using IDialogService = Prism.Dialogs.IDialogService;

namespace RegisterRound.ViewModels
{
    public class RegisterViewModel : ViewModelBase, IRegisterViewModel, IViewModelFirst
    {
        #region Fields

        /// <summary>
        /// Region manager of the surrounding shell. Follow-up screens are placed in its main
        /// content region, so they replace this view instead of nesting inside it.
        /// </summary>
        private readonly IRegionManager _regionManagerParent;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITerminalReader _terminalReader;
        private readonly IContainerProvider _containerProvider;

        private readonly INavigationController _navigationController;
        private readonly IDataService _dataService;
        private readonly IDialogService _dialogService;
        private readonly IStation _station;
        /// <summary>
        /// Scoped region manager assigned by whoever places this view. CloseMessageControl and
        /// ShowEnterNewCardDialog look up the message region through it, so it must be set before
        /// either runs.
        /// </summary>
        private IRegionManager _scopedRegionManager;

        private ICommand _unloadCommand;
        private ICommand _groupBookStartCommand;
        private ICommand _bookOperationCommand;
        private ICommand _cancelNameCommand;
        private ICommand _manualBookCommand;
        private ICommand _cancelCommand;
        private ICommand _editNameCommand;
        private ICommand _readCommand;
        private ICommand _oversightCommand;

        private bool _isNameEditable = false;

        private string _cardNumber;

        /// <summary>
        /// Default prompt. CardEjected and CancelExecute restore this same text after a read ends.
        /// </summary>
        private string _message = "Karte lesen";

        private SolidColorBrush _validConverterProperty = GetFarbe("#FFB7D8B2");

        private bool _showNameChanger = false;

        private bool _is21379010 = false;

        private string _dataType;

        private CommissionGroupContainer _commissionGroupContainer;

        private CardStatusResponse _prop;

        private bool _groupBookingStarted;

        private bool _isBook9Enabled;

        private bool _isBook18Enabled;

        private bool _isWorking;

        private bool _isRunning;
        private bool _cardStatusInserted;
        private string _eanCode;
        private bool _barcode;
        /// <summary>
        /// Guards the test-and-set of _cardStatusInserted so that only one read at a time passes
        /// into the card lookup.
        /// </summary>
        private object _insertLock = new object();
        private bool _bookingEnabled;
        /// <summary>
        /// Zero means idle and one means a read is running. CardInserted returns at once while it
        /// is one, which also turns the nested CardInserted calls from the CardNumber setter into
        /// no-ops.
        /// </summary>
        private int _indexLock = 0;
        private bool _indicateEditable;
        /// <summary>
        /// Placeholder only: the constructor overwrites it with the mandant name, and
        /// TestValidCards or CardEjected may change it later.
        /// </summary>
        private string _currentLabel = "KüstenCard";
        private string cur;

        private Visibility _readCardVisibility = Visibility.Visible;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The view is bound to this instance before any event subscriptions are made. The
        /// CardInsertedEvent and CardEjectedEvent handlers have no thread option, so they run on
        /// Prism's default publisher thread. The dialog handlers are marshalled to the UI thread.
        /// </summary>
        public RegisterViewModel(IRegisterView view,
                                 IRegionManager regionManagerParent,
                                 IEventAggregator eventAggregator,
                                 ITerminalReader terminalReader,
                                 IContainerProvider containerProvider,
                                 INavigationController navigationController,
                                 IDataService dataService,
                                 IDialogService dialogService)
        {
            _regionManagerParent = regionManagerParent;
            _eventAggregator = eventAggregator;
            _terminalReader = terminalReader;
            _containerProvider = containerProvider;
            _navigationController = navigationController;
            _dataService = dataService;
            _dialogService = dialogService;

            View = view;
            View.ViewModel = this;

            Is21379010 = false;

            eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            eventAggregator.GetEvent<CardEjectedEvent>().Subscribe(CardEjected);
            eventAggregator.GetEvent<CloseMessageControlEvent>().Subscribe(CloseMessageControl, ThreadOption.UIThread);
            eventAggregator.GetEvent<EnterNewCardEvent>().Subscribe(ShowEnterNewCardDialog, ThreadOption.UIThread);
            eventAggregator.GetEvent<EnterInvalidCardEvent>().Subscribe(ShowEnterNewCardDialog, ThreadOption.UIThread);
            eventAggregator.GetEvent<EnterNewFlexiEvent>().Subscribe(ShowEnterNewFlexiDialog, ThreadOption.UIThread);
            // The round dialog can also be opened from outside through SetRoundEvent. This adds
            // the same BookingEvent subscription that BookOperationExecute relies on.
            eventAggregator.GetEvent<SetRoundEvent>().Subscribe(ShowChooseRoundDialog, ThreadOption.UIThread);

            // Blocks until the station is loaded, because ShowChooseRoundDialog reads NinerRounds
            // from it. Mandant.Acceptance must be numeric, or int.Parse throws and the view model
            // cannot be built.
            _station = _dataService.GetStation(_navigationController.ClubId, int.Parse(_navigationController.Mandant.Acceptance)).Result;

            // Going through the property setter also pushes the label into the shell's
            // MandantLabel.
            CurrentLabel = _navigationController.Mandant.Name;

            _shellViewModel = ContainerLocator.Current.Resolve<IShellViewModel>();

            // Clearing _openDialog allows the read pipeline to publish its message dialogs again.
            _eventAggregator
                .GetEvent<ResetOpenDialogCounterEvent>()
                .Subscribe(() => { _openDialog = false; });
        }

        /// <summary>
        /// Deactivating every view in the message region hides whatever message control is showing,
        /// including ones shown with a timeout of zero.
        /// </summary>
        private void CloseMessageControl()
        {
            var region = _scopedRegionManager.Regions[KnownRegionNames.MessageControlContentRegion];
            SystemCard.Base.Helpers.ViewsHelper.DeactivateActiveViews(region);
        }

        #endregion Constructors

        #region Properties

        public SolidColorBrush ValidConverterProperty
        {
            get { return _validConverterProperty; }
            set { SetProperty(ref _validConverterProperty, value); }
        }

        public bool BookingEnabled
        {
            get { return _bookingEnabled; }
            set { SetProperty(ref _bookingEnabled, value); }
        }

        private IShellViewModel _shellViewModel;
        /// <summary>
        /// While true, CardInsertedObject exits before reading and skips its dialog publishes. Only
        /// the ResetOpenDialogCounterEvent subscription in the constructor clears it within this
        /// class.
        /// </summary>
        public bool _openDialog;

        /// <summary>
        /// Any non-blank 13-character value starts a read as a barcode. The value is stored first,
        /// so the read takes this code.
        /// </summary>
        public string EanCode
        {
            get { return _eanCode; }
            set
            {
                SetProperty(ref _eanCode, value);
                if (!string.IsNullOrWhiteSpace(value) && value.Length == 13)
                {
                    // The flag is read in CardInsertedObject before its first await, so it is
                    // still true at that point. It is cleared right after CardInserted returns.
                    _barcode = true;

                    CardInserted();
                }

                // This line also runs for values that are not 13 characters, so a short or blank
                // code never leaves barcode mode switched on.
                _barcode = false;
            }
        }

        public bool GroupBookingStarted
        {
            get { return _groupBookingStarted; }
            set { SetProperty(ref _groupBookingStarted, value); }
        }

        public bool IsBook9Enabled
        {
            get { return _isBook9Enabled; }
            set { SetProperty(ref _isBook9Enabled, value); }
        }

        public bool IsBook18Enabled
        {
            get { return _isBook18Enabled; }
            set { SetProperty(ref _isBook18Enabled, value); }
        }

        public string CardNumber
        {
            get { return _cardNumber; }
            set
            {
                SetProperty(ref _cardNumber, value);
                // An eight-character value starts a read. For example, the number "21234567" that
                // ExtractsCardNumber builds from a barcode would trigger one, but the running read
                // has already set _indexLock, so that call returns immediately. Any other length
                // clears the name editing and the card status.
                if (!string.IsNullOrWhiteSpace(_cardNumber) && _cardNumber.Length == 8)
                {
                    CardInserted();
                }
                else
                {
                    IsNameEditable = false;
                    Prop = null;
                }
            }
        }

        public CardStatusResponse Prop
        {
            get { return _prop; }
            set
            {
                // BookingEnabled follows the status: a null status or IsAccessAllowed false
                // disables booking, and IsAccessAllowed true enables it.
                SetProperty(ref _prop, value);

                if (_prop != null && _prop.IsAccessAllowed)
                {
                    BookingEnabled = true;
                }
                else
                    BookingEnabled = false;
            }
        }

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager
        {
            get { return _scopedRegionManager; }
            set
            {
                SetProperty(ref _scopedRegionManager, value);
            }
        }

        public CommissionGroupContainer CommissionGroupContainer
        {
            get { return _commissionGroupContainer; }
            set
            {
                _commissionGroupContainer = value;
                // A null container leaves Prop unchanged. A non-null one replaces Prop with a
                // status that carries only the group name.
                if (_commissionGroupContainer != null)
                {
                    Prop = new CardStatusResponse() { Name = _commissionGroupContainer.GroupName };
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        public bool ShowNameChanger
        {
            get { return _showNameChanger; }
            set { SetProperty(ref _showNameChanger, value); }
        }

        public bool Is21379010
        {
            get { return _is21379010; }
            set { SetProperty(ref _is21379010, value); }
        }

        public bool IsWorking
        {
            get { return _isWorking; }
            set { SetProperty(ref _isWorking, value); }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set { SetProperty(ref _isRunning, value); }
        }

        public string CurrentLabel
        {
            get { return _currentLabel; }
            set
            {
                SetProperty(ref _currentLabel, value);
                // Resolved again here because the setter can run before the constructor has
                // assigned _shellViewModel.
                if (_shellViewModel == null)
                {
                    _shellViewModel = ContainerLocator.Current.Resolve<IShellViewModel>();
                }

                _shellViewModel.MandantLabel = CurrentLabel;
            }
        }

        public Visibility ReadCardVisibility
        {
            get { return _readCardVisibility; }
            set { SetProperty(ref _readCardVisibility, value); }
        }

        #endregion Properties

        #region Commands

        public ICommand UnloadCommand
        {
            get
            {
                // Each command is created on the first read of its property and reused after that.
                // UnloadExecute has an empty body.
                return _unloadCommand ?? (_unloadCommand = new DelegateCommand(UnloadExecute));
            }
        }

        public ICommand GroupBookStartCommand
        {
            get
            {
                return _groupBookStartCommand ?? (_groupBookStartCommand = new DelegateCommand(GroupBookStartExecute));
            }
        }

        public ICommand BookOperationCommand
        {
            get
            {
                return _bookOperationCommand ?? (_bookOperationCommand = new DelegateCommand<string>(BookOperationExecute));
            }
        }

        public ICommand CancelNameCommand
        {
            get
            {
                return _cancelNameCommand ?? (_cancelNameCommand = new DelegateCommand(CancelNameExecute));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelExecute));
            }
        }

        public ICommand ManualBookCommand
        {
            get
            {
                return _manualBookCommand ?? (_manualBookCommand = new DelegateCommand(ManualBookExecute));
            }
        }

        public ICommand EditNameCommand
        {
            get
            {
                return _editNameCommand ?? (_editNameCommand = new DelegateCommand(EditNameExecute));
            }
        }

        public ICommand ReadCommand
        {
            get
            {
                return _readCommand ?? (_readCommand = new DelegateCommand(ReadExecute));
            }
        }

        private void ReadExecute()
        {
            // A manual read goes through the same _indexLock gate as a terminal insert.
            CardInserted();
        }

        public ICommand OversightCommand
        {
            get
            {
                return _oversightCommand ?? (_oversightCommand = new DelegateCommand(OversightExecute));
            }
        }

        #endregion Commands

        private Visibility _messageDialogVisibility = Visibility.Collapsed;
        public bool IsNameEditable
        {
            get => _isNameEditable;
            set
            {
                SetProperty(ref _isNameEditable, value);
                // Turning editing off also clears the highlight, which publishes a transparent
                // ChangeColorEvent.
                if (!_isNameEditable)
                {
                    IndicateEditable = false;
                }
            }
        }

        public Visibility MessageDialogVisibility
        {
            get { return _messageDialogVisibility; }
            set { SetProperty(ref _messageDialogVisibility, value); }
        }

        public bool IndicateEditable
        {
            get => _indicateEditable;
            set
            {
                SetProperty(ref _indicateEditable, value);
                // Every assignment publishes, even when the value is unchanged: light yellow for
                // true and transparent for false.
                if (_indicateEditable == true)
                {
                    _eventAggregator.GetEvent<ChangeColorEvent>().Publish(Brushes.LightYellow);
                }
                else
                {
                    _eventAggregator.GetEvent<ChangeColorEvent>().Publish(Brushes.Transparent);
                }
            }
        }

        private void EditNameExecute()
        {
            // Marks the name field for editing through IndicateEditable, which publishes the
            // highlight color.
            IndicateEditable = true;
        }

        private static SolidColorBrush GetFarbe(string farbe)
        {
            // The colour string is parsed to a Color, and BrushColorConverter.ConvertBack turns
            // that Color into the brush that is returned.
            var brushColorConverter = new BrushColorConverter();
            var color = System.Windows.Media.ColorConverter.ConvertFromString(farbe);

            return (SolidColorBrush)brushColorConverter.ConvertBack((Color)color, typeof(Color), null, null);
        }

        public string DialogMessage
        {
            get { return _dialogMessage; }
            set { SetProperty(ref _dialogMessage, value); }
        }

        /// <summary>
        /// Handles both EnterNewCardEvent and EnterInvalidCardEvent. A fresh message control is
        /// added with its own scoped region manager and made the only active view in the message
        /// region.
        /// </summary>
        private async void ShowEnterNewCardDialog(DialogMessageParameter dialogMessageParameter)
        {
            var messageControlViewModel = _containerProvider.Resolve<IMessageControlViewModel>();
            messageControlViewModel.Parameter = dialogMessageParameter;
            var region = _scopedRegionManager.Regions[KnownRegionNames.MessageControlContentRegion];
            var scopedRegionManager = region.Add(messageControlViewModel.View, null, true);
            ViewsHelper.DeactivateActiveViews(region);
            region.Activate(messageControlViewModel.View);
            messageControlViewModel.ScopedRegionManager = scopedRegionManager;

            // With a positive timeout, such as the 5000 ms used for an unsold card, the OK button
            // is hidden and the message closes itself after the delay. With a timeout of zero, the
            // message stays until it is closed through OK or CloseMessageControlEvent.
            if (dialogMessageParameter.Timeout > 0)
            {
                messageControlViewModel.OkButtonVisibility = Visibility.Collapsed;
                await Task.Delay(dialogMessageParameter.Timeout);
                ViewsHelper.DeactivateActiveViews(region);

                // After a timed message, ReOpenView puts a resolved register view back into the
                // main region, with its own scoped region manager.
                if (dialogMessageParameter.ReOpenView)
                {
                    IRegisterViewModel registerViewModel = _containerProvider.Resolve<IRegisterViewModel>();
                    var regionParent = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
                    ViewsHelper.DeactivateActiveViews(region);
                    var registerScopedRegionManager = regionParent.Add(registerViewModel.View, null, true);
                    regionParent.Activate(registerViewModel.View);
                    registerViewModel.ScopedRegionManager = registerScopedRegionManager;
                }
            }
        }

        /// <summary>
        /// The string is parsed as a query; the text is escaped, so it reaches the dialog whole
        /// under the key "message".
        /// </summary>
        private void ShowEnterNewFlexiDialog(string message)
        {
            string msg = "message=" + Uri.EscapeDataString(message ?? string.Empty);

            _dialogService.ShowDialog("EnterNewFlexi", new DialogParameters(msg), r =>
            {
                // Only the title reflects the dialog result. None and Cancel get different texts,
                // and nothing else in this class changes.
                if (r.Result == ButtonResult.None)
                    Title = "Result is None";
                else if (r.Result == ButtonResult.OK)
                    Title = "Result is OK";
                else if (r.Result == ButtonResult.Cancel)
                    Title = "Result is Cancel";
                else
                    Title = "I Don't know what you did!?";
            });
        }

        private async void CardInserted()
        {
            // Returns without effect while a read is active. CardInsertedObject sets _indexLock
            // back to zero on its refusal and error paths, and CardEjected does the same.
            if (_indexLock != 0) return;
            _indexLock = 1;

            await CardInsertedObject();
        }

        private string _dialogMessage;

        private Stack<long> _ticks;

        private async Task CardInsertedObject()
        {
            // The handler is detached so that further insert events cannot start a second read.
            // Each refusal path below subscribes it again before returning.
            _eventAggregator.GetEvent<CardInsertedEvent>().Unsubscribe(CardInserted);

            // Reads are ignored while this view is not active or while a dialog is flagged as
            // open. Both the gate and the subscription are restored so that a later insert can
            // read again.
            if (!this.IsActive || _openDialog)
            {
                _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                _indexLock = 0;
                return;
            }

            // The second entry that finds the flag already set returns here.
            lock (_insertLock)
            {
                if (_cardStatusInserted == false)
                    _cardStatusInserted = true;
                else
                    return;
            }

            _eventAggregator.GetEvent<CardInsertedEvent>().Unsubscribe(CardInserted);

            try
            {
                CardMetaData cardMeta = null;
                Message = "Karte wird gelesen";

                try
                {
                    // Terminal errors are swallowed and leave cardMeta null, so a failed terminal
                    // read falls through to the typed CardNumber check below.
                    if (!_barcode)
                    {
                        try
                        {
                            cardMeta = _terminalReader.GetCardMetaData();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                        cardMeta = new CardMetaData
                        {
                            Acceptance = GetAcceptanceFromEanCode(EanCode),
                            CardNumber = ExtractsCardNumber(EanCode),
                            CountryCode = "0049",
                            ClubId = _navigationController.ClubId,
                        };

                    // With neither a terminal card nor a typed number, the read ends with an error
                    // message that has no timeout.
                    if (cardMeta == null && string.IsNullOrWhiteSpace(CardNumber))
                    {
                        Message = "Keine gültige Karte gesteckt";
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                        _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Konnte Karte nicht lesen!", 0));
                        return;
                    }

                    // A typed number is read under the current mandant's acceptance with country
                    // code "0049".
                    if (cardMeta == null)
                        cardMeta = new CardMetaData() { Acceptance = _navigationController.Mandant.Acceptance, CardNumber = CardNumber, ClubId = _navigationController.ClubId, CountryCode = "0049" };

                    // The acceptance must match an entry in MandantenList. A non-numeric
                    // acceptance makes int.Parse throw, which lands in the catch below.
                    if (!TestValidCards(cardMeta.Acceptance))
                    {
                        Message = "Keine gültige Karte gesteckt";
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                        _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Ungültige Akzeptanz", 0));
                        Message = "Karte lesen";
                        return;
                    }

                    // A number that is already typed or set keeps priority over the one read from
                    // the card.
                    if (string.IsNullOrWhiteSpace(CardNumber))
                    {
                        CardNumber = cardMeta.CardNumber;
                    }
                }
                catch (Exception ex)
                {
                    // After an error, the terminal is read once more without a catch. If it throws
                    // again, the outer catch handles it. If the card is missing or invalid, this
                    // path resets the gate without showing a dialog.
                    cardMeta = _terminalReader.GetCardMetaData();

                    if (cardMeta == null || !TestValidCards(cardMeta.Acceptance))
                    {
                        Message = "Keine gültige Karte gesteckt";
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                        return;
                    }
                    else
                        CardNumber = cardMeta.CardNumber;
                }

                // IsCardNotFenroLin decides whether the sold-data check runs first. A card without
                // sold data is refused with a dialog that closes after 5000 ms.
                bool isCardNotFenroLin = false;
                if (cardMeta != null)
                    isCardNotFenroLin = _dataService.IsCardNotFenroLin(cardMeta);
                else
                {
                    cardMeta = new CardMetaData() { Acceptance = _navigationController.Mandant.Acceptance, CardNumber = CardNumber, ClubId = _navigationController.ClubId, CountryCode = "0049" };
                    isCardNotFenroLin = _dataService.IsCardNotFenroLin(cardMeta);
                }

                // Any card that this check flags must already have sold data, or the read stops
                // before the main lookup below.
                if (isCardNotFenroLin)
                {
                    var metaTest = await _dataService.GetCardMetaData(cardMeta, false);
                    if (!metaTest.ExistSoldData)
                    {
                        Message = "Ungültige Karte";
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Ungültige Karte!", 5000));
                        }

                        _cardStatusInserted = false;
                        _indexLock = 0;
                        return;
                    }
                }

                try
                {
                    // Busy flags for the view. The refusal returns inside this try leave them set
                    // until another read or the view reset changes them.
                    IsRunning = true;
                    IsWorking = true;

                    Message = "Prüfung läuft...";
                    var tmpProp = await _dataService.GetCardMetaData(cardMeta, false);

                    // Are you the owner of card?
                    if (!tmpProp.ExistSoldData && _navigationController.ClubId.ToString().Length == 4 && tmpProp.Owner == _navigationController.ClubId)
                    {
                        _eventAggregator.GetEvent<GotoEvent>().Publish();
                        _cardStatusInserted = false;
                        BookingEnabled = false;
                        _indexLock = 0;
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        return;
                    }

                    // An unsold card whose owner is another four-character club is refused, and
                    // the service message is appended to the dialog text.
                    if (!tmpProp.ExistSoldData && tmpProp.Owner != null && tmpProp.Owner.ToString().Length == 4)
                    {
                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Buchung nicht möglich!\n\nKarte nicht verkauft!\n" + tmpProp.Message, 0));
                        }

                        _cardStatusInserted = false;
                        BookingEnabled = false;
                        _indexLock = 0;
                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        return;
                    }

                    // A card that needs a name stays unbookable while IsNameEditable is true. The
                    // hint dialog closes itself after 5000 ms.
                    if (tmpProp.ShowChanger)
                    {
                        IsNameEditable = true;
                        BookingEnabled = false;
                        _editNameCommand.Execute(null);
                        Message = "Bitte Name erfassen";

                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Bitte Namen erfassen!", 5000, Visibility.Visible, false));
                        }
                    }

                    // The Prop setter already sets BookingEnabled from IsAccessAllowed. The
                    // assignment two lines down narrows it further while the name is still being
                    // edited.
                    Prop = tmpProp;

                    // Example: access allowed, 18 allowed and 9 not gives IsBook18Enabled true and
                    // IsBook9Enabled false. If access is denied, both are false whatever rounds
                    // are allowed.
                    IsBook18Enabled = _prop.Is18LochRoundsAllowed && _prop.IsAccessAllowed;
                    IsBook9Enabled = _prop.Is9LochRoundsAllowed && _prop.IsAccessAllowed;
                    BookingEnabled = _prop.IsAccessAllowed && !IsNameEditable;
                    if (!IsNameEditable)
                    {
                        Message = Prop.Message;
                    }

                    IsWorking = false;
                    IsRunning = false;

                    cur = string.Empty;

                    if (Prop.IsCardClosed)
                    {
                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Buchung nicht möglich!\n\n" + Prop.Message, 0));
                        }

                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                        return;
                    }
                    else if (Prop.Message is null)
                        Prop.Message = string.Empty;

                    // Only the expiry text is matched by prefix. Other denials fall through with
                    // booking disabled but no dialog.
                    if (!Prop.IsAccessAllowed && Prop.Message.StartsWith("Karte ist abgelaufen"))
                    {
                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Buchung nicht möglich!\n\n" + Prop.Message, 0));
                        }

                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                        return;
                    }

                    // A missing or zero round balance is reported along with the card number and
                    // the mandant acceptance. Both must parse as integers for the dialog to be
                    // built. This branch does not return, but nothing follows it.
                    if (Prop.RestRounds == null || Prop.RestRounds == 0.00M)
                    {
                        if (!_openDialog)
                        {
                            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Buchung nicht möglich!\n\nKeine verfügbare Runden!\n" + Prop.Message, 0, Visibility.Visible, true, int.Parse(CardNumber), int.Parse(_navigationController.Mandant.Acceptance)));
                        }

                        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                        _cardStatusInserted = false;
                        _indexLock = 0;
                    }
                }
                catch (Exception ex)
                {
                    // A lookup failure clears cur and the controller's OldAcceptance and OldCard,
                    // then asks the user to repeat the read.
                    cur = null;

                    _navigationController.OldAcceptance = null;
                    _navigationController.OldCard = null;
                    _cardStatusInserted = false;

                    if (!_openDialog)
                    {
                        _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Vorgang abgebrochen!\nBitte den Vorgang wiederholen!", 0));
                    }

                    _indexLock = 0;
                    _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                }
            }
            catch (Exception e)
            {
                // Same recovery as the inner catch, except that cur becomes an empty string
                // instead of null.
                cur = string.Empty;
                _navigationController.OldAcceptance = null;
                _navigationController.OldCard = null;
                _cardStatusInserted = false;

                if (!_openDialog)
                {
                    _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Vorgang abgebrochen!\nBitte den Vorgang wiederholen!", 0));
                }

                _indexLock = 0;
                _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            }
        }

        /// <summary>
        /// Builds an eight-character number so that it passes the CardNumber length check. For
        /// example, "1309312345678" gives "2" plus "1234567", which is "21234567", and
        /// "3091876543210" gives "87654321".
        /// </summary>
        private string ExtractsCardNumber(string ean)
        {
            if (ean.StartsWith("1"))
            {
                return "2" + EanCode.Substring(5, 7);
            }
            else
                return EanCode.Substring(4, 8) ?? "";
        }

        /// <summary>
        /// The prefix length depends on the leading digit: five characters when the code starts
        /// with "1", four otherwise. An unlisted prefix yields the fallback value, which
        /// TestValidCards then checks against MandantenList like any other acceptance.
        /// </summary>
        private string GetAcceptanceFromEanCode(string eanCode)
        {
            if (eanCode.StartsWith("1"))
            {
                return eanCode.Substring(0, 5) switch
                {
                    "13093" => "21379010",
                    "15712" => "23701002",
                    "15713" => "23701003",
                    "13091" => "43636301",
                    _ => "00000000",
                };
            }
            else
                return eanCode.Substring(0, 4) switch
                {
                    "3093" => "21379010",
                    "5712" => "23701002",
                    "5713" => "23701003",
                    "3091" => "43636301",
                    _ => "00000000",
                };
        }

        /// <summary>
        /// The first mandant whose numeric acceptance matches wins. Its name becomes CurrentLabel
        /// as a side effect, so a successful check also relabels the shell.
        /// </summary>
        private bool TestValidCards(string acceptance)
        {
            var accept = int.Parse(acceptance);

            foreach (var item in _navigationController.MandantenList)
            {
                if (item.Item1 == accept)
                {
                    CurrentLabel = item.Item2.Name;
                    return true;
                }
            }

            return false;
        }

        private bool CanBookExecute()
        {
            // Requires _prop to be non-null. Booking is allowed when access is granted and at
            // least one of the two round kinds is permitted.
            return _prop.IsAccessAllowed && (_prop.Is9LochRoundsAllowed || _prop.Is18LochRoundsAllowed);
        }

        private void GroupBookStartExecute()
        {
            // Swaps the main region to the group booking screen: it deactivates the current views,
            // adds the new view with its own scoped region manager, activates it, and hands that
            // manager to the new view model.
            var groupBookingViewModel = _containerProvider.Resolve<IGroupBookingViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(groupBookingViewModel.View, null, true);
            region.Activate(groupBookingViewModel.View);
            groupBookingViewModel.ScopedRegionManager = scopedRegionManager;

            Message = string.Empty;
        }

        private void ManualBookExecute()
        {
            // Uses the same region swap as group booking, but for the manual booking screen, and
            // also clears the prompt.
            var viewModel = _containerProvider.Resolve<IManualBookViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = scopedRegionManager;

            Message = string.Empty;
        }

        /// <summary>
        /// Shows the records of the card on the screen in the main region.
        /// </summary>
        private void OversightExecute()
        {
            // Does nothing when the card number is not an integer. The acceptance comes from the
            // current status if present, otherwise from the mandant, and must parse as an integer.
            if (!int.TryParse(CardNumber, out var cardNumber))
                return;
            var viewModel = _containerProvider.Resolve<IOversightViewModel>();
            viewModel.Acceptance = int.Parse(Prop?.Acceptance ?? _navigationController.Mandant.Acceptance);
            viewModel.CardNumber = cardNumber;
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = scopedRegionManager;
            // The filter runs only after the view and its scoped region manager are in place.
            viewModel.ExecuteFilterExecute();
        }

        private void CancelNameExecute()
        {
            // Replaces this view with a resolved register view that starts with the given prompt
            // instead of the default one.
            ResetRegisterView("Bitte Karte ziehen!");
        }

        private async void BookOperationExecute(string sa)
        {
            // Group bookings always get both round kinds enabled, so they always go through the
            // round dialog.
            if (_commissionGroupContainer != null)
            {
                IsBook9Enabled = true;
                IsBook18Enabled = true;
            }

            // The dialog is shown when both kinds are enabled or only 9 is. When only 18 is
            // enabled, or neither is, the code is chosen directly below.
            if (IsBook9Enabled && IsBook18Enabled || (!IsBook18Enabled && IsBook9Enabled))
            {
                ShowChooseRoundDialog();

                // Prism's ShowDialog is modal, so the dialog callback has already set _dataType
                // here. An OK result leaves _dataType null.
                sa = _dataType;
                switch (sa)
                {
                    // "C" is set by the dialog callback for any result other than OK. The read is
                    // then dropped after a short pause through CardEjected.
                    case "C":
                        {
                            _navigationController.OldCard = string.Empty;
                            Message = "Vorgang abgebrochen";
                            await Task.Delay(1500);
                            CardEjected();
                            return;
                        }
                }
            }
            else
            {
                // Example: IsBook18Enabled true and IsBook9Enabled false gives "3". Both false
                // gives "9".
                if (IsBook18Enabled)
                    sa = "3";
                else
                    sa = "9";
            }

            bool barcode = false;
            // Both round kinds are disabled so that they cannot be pressed again while the booking
            // runs.
            IsBook9Enabled = false;
            IsBook18Enabled = false;
            IsWorking = true;

            using (var backgroundWorker = new BackgroundWorker())
            {
                // Booking runs off the UI thread. After an OK dialog, sa is null here, so this
                // call returns at once and the booking is done by the BookingEvent subscription
                // instead.
                backgroundWorker.DoWork += (sender, e) => Booking(sa);
                // The completion handler reports success or the worker's exception message. After
                // 1.5 seconds it puts a fresh register view in place.
                backgroundWorker.RunWorkerCompleted += async (sender, args) =>
                {
                    IsWorking = false;
                    ShowMessage(args.Error == null ? "Buchung erfolgreich! Bitte Karte ziehen." : "Buchung fehlgeschlagen! " + args.Error.Message);
                    await Task.Delay(1500);
                    if (barcode)
                    {
                        CardEjected();
                    }
                    ResetRegisterView();
                };
                backgroundWorker.RunWorkerAsync();
            }
        }

        private void ResetRegisterView()
        {
            // Uses the same region swap pattern with a resolved register view, which brings the
            // screen back to its starting prompt.
            var viewModel = _containerProvider.Resolve<IRegisterViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = scopedRegionManager;
        }

        private void ChangeFenroLin()
        {
            // Uses the same region swap pattern for the change screen.
            var viewModel = _containerProvider.Resolve<IChangeFenroLinViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = scopedRegionManager;
        }

        private void ResetRegisterView(string msg)
        {
            var viewModel = _containerProvider.Resolve<IRegisterViewModel>();
            var region = _regionManagerParent.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(region);
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            viewModel.ScopedRegionManager = scopedRegionManager;
            // ShowMessage is called on the resolved instance, so the text appears in the view that
            // now occupies the region.
            viewModel.ShowMessage(msg);
        }

        private async void ShowChooseRoundDialog()
        {
            string message = string.Empty;

            var enabled18 = true;
            // The 9 option depends only on the station setting, not on the card's 9-round
            // permission.
            var enabled9 = _station.NinerRounds == true;

            // The 18 option is greyed out only when the card allows 9 and not 18.
            if (!IsBook18Enabled && IsBook9Enabled)
            {
                enabled18 = false;
            }

            DialogParameters parameters = new DialogParameters();
            parameters.Add("message", message);
            parameters.Add("enabled18", enabled18);
            parameters.Add("enabled9", enabled9);

            // While the dialog is open, a BookingEvent runs Booking; Booking removes this
            // subscription after a run with a non-null command; a dialog closed without OK removes
            // it in the callback below.
            _eventAggregator.GetEvent<BookingEvent>().Subscribe(Booking);
            // Cleared so that an OK result leaves it null, which BookOperationExecute then passes
            // on to Booking as a no-op command.
            _dataType = null;

            _dialogService.ShowDialog("ChooseRound",
                parameters,
                r =>
                {
                    // An OK result keeps the BookingEvent subscription, so the booking can still
                    // arrive through that event.
                    if (r.Result != ButtonResult.OK)
                        _eventAggregator.GetEvent<BookingEvent>().Unsubscribe(Booking);
                    switch (r.Result)
                    {
                        case ButtonResult.None:
                            _dataType = "C";
                            break;

                        case ButtonResult.OK:
                            break;

                        case ButtonResult.Cancel:
                            _dataType = "C";
                            break;

                        default:
                            _dataType = "C";
                            break;
                    }
                });
        }

        private void Booking(string cmdType)
        {
            // A null command does nothing and also leaves the BookingEvent subscription in place.
            if (cmdType == null) return;

            var groups = CommissionGroupContainer?.Groups;
            if (groups != null)
            {
                // Only checked members of the group are booked, each under its own name with an
                // empty first name and the current mandant.
                foreach (var item in groups.FindAll(t => t.IsCustomerChecked))
                {
                    _dataService.BookingAccess(item, cmdType, item.Name, string.Empty, _navigationController.Mandant);
                }
            }
            else
            {
                // A single card is booked with the name, first name, email and acceptance from the
                // current status, so Prop must be set.
                _dataService.BookingAccess(CardNumber, cmdType, Prop.Name, Prop.FirstName, Prop.Email, Prop.Acceptance);
            }

            _eventAggregator.GetEvent<BookingEvent>().Unsubscribe(Booking);
        }

        private void CardEjected()
        {
            // Unsubscribing before subscribing leaves one insert subscription whether or not one
            // was already present.
            _eventAggregator.GetEvent<CardInsertedEvent>().Unsubscribe(CardInserted);
            _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);

            Message = "Karte lesen";
            // Emptying the number runs the setter's else branch, which clears name editing and the
            // status before the fresh status is set.
            CardNumber = string.Empty;
            Prop = new CardStatusResponse();
            IsNameEditable = false;

            _eventAggregator.GetEvent<CloseNewCardDialogEvent>().Publish();

            _cardStatusInserted = false;
            CurrentLabel = string.Empty;

            // An empty code does not start a read, because the EanCode setter requires 13
            // characters.
            EanCode = string.Empty;

            // The gate is reopened last, after all state is cleared, so a new read starts from a
            // clean screen.
            _indexLock = 0;
        }

        private async void CancelExecute()
        {
            cur = string.Empty;

            _navigationController.OldAcceptance = string.Empty;
            _navigationController.OldCard = string.Empty;

            // This text is overwritten at once by the "Karte lesen" prompt that CardEjected sets.
            // The user sees the cancellation through the 5000 ms dialog instead.
            Message = "Vorgang abgebrochen";

            CardEjected();

            _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Vorgang abgebrochen", 5000));

            Message = "Karte lesen";
            EanCode = string.Empty;

            _cardStatusInserted = false;
        }

        private void UnloadExecute()
        {
        }

        private static object Inserted = new object();

        /// <summary>
        /// Lets another register instance set the prompt, as ResetRegisterView(string) does after a
        /// region swap.
        /// </summary>
        public void ShowMessage(string msg)
        {
            Message = msg;
        }
    }
}
