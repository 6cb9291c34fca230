/*
 * Runs a card-selling screen. It reacts to card-inserted and card-ejected events by reading card
 * metadata from the terminal reader, checking the acceptance number against the controller's
 * mandant list, and switching the active mandant and its label. It then asks the data service for
 * the card's status and customer. Cards flagged by IsCardNotFenroLin are stored in the navigation
 * controller as OldCard and OldAcceptance, so that a later matching card gets their data through
 * ChangeCardData. A lock-guarded flag, together with unsubscribing CardInserted, lets only one
 * read run at a time. The Sell methods book through the data service, build a receipt whose file
 * name goes into BelegName, and start that file.
 */
using Prism.Commands;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using SellingCards.Belege;
using SellingCards.Views;
using System.Diagnostics;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace SellingCards.ViewModels
{
  public class SellingViewModel : ViewModelBase, ISellingViewModel, IViewModelFirst
  {
    private readonly IRegionManager _parentManager;
    private readonly IEventAggregator _eventAggregator;
    private readonly INavigationController _navigationController;
    private readonly IContainerProvider _containerProvider;
    private readonly IDataService _dataService;
    private readonly IDialogService _dialogService;
    private readonly ITerminalReader _terminalReader;
    /// <summary>
    /// Set through ScopedRegionManager. SwitchMandant reads its SellingButtonContentRegion, so it
    /// must be assigned before the first mandant switch.
    /// </summary>
    private IRegionManager? _scopeRegionManager;
    private ICommand? _getVirtualNumberCommand;
    private ICommand? _showHelpCommand;
    private ICommand? _printBelegCommand;
    private ICommand? _cancelCommand;
    private ICommand? _bookingOnCommand;
    private ICommand? _readCommand;
    private ICommand? _loadedCommand;
    private DelegateCommand<string>? _testCommand;
    private string? _cardNumber;
    private bool _layoutEnabled;
    private bool _isOnBooking;
    /// <summary>
    /// Starting values. Message returns to "Karte lesen" after an eject and after every sale.
    /// </summary>
    private string _mandantLabel = "KÜSTENCARD";
    private string _secondRow = "5 x 18-Loch = 185 €";
    private string _message = "Karte lesen";
    private string _belegName;
    private bool _enabledBooking;
    private ICustomer? _currentCustomer;
    /// <summary>
    /// Filled by GetVirtualCard and cleared to null at the end of GetVirtualNumberExecute.
    /// </summary>
    private ICard _card;
    /// <summary>
    /// Guards only the check-and-set of _cardStatusInserted. Without it, the event and ReadCommand
    /// could both get past the check when they fire close together.
    /// </summary>
    private object _insertLock = new object();
    private CardStatusResponse _prop;
    private string cur;
    /// <summary>
    /// True from the start of a read until a rejection path, CardEjected or CancelExecute clears
    /// it. While it is set, CardInserted returns at once.
    /// </summary>
    private bool _cardStatusInserted;
    private bool _virtualCardEnabled;
    private Visibility _closeMandatVisibility;
    /// <summary>
    /// Non-null only while GetVirtualNumberExecute's modal window is open.
    /// </summary>
    private Views.MandatViewWindow _mandatWindow;
    /// <summary>
    /// Each command is created on first access and then reused through ??=.
    /// </summary>
    public ICommand GetVirtualNumberCommand => _getVirtualNumberCommand ??= new DelegateCommand(GetVirtualNumberExecute);
    public ICommand ShowHelpCommand => _showHelpCommand ??= new DelegateCommand(ShowHelpExecute);
    public ICommand PrintBelegCommand => _printBelegCommand ??= new DelegateCommand(PrintBelegExecute);
    public ICommand CancelCommand => _cancelCommand ??= new DelegateCommand(CancelExecute);
    /// <summary>
    /// Runs the same guarded read as the CardInsertedEvent, even while that subscription is
    /// removed.
    /// </summary>
    public ICommand ReadCommand => _readCommand ??= new DelegateCommand(ReadExecute);
    public ICommand LoadedCommand => _loadedCommand ??= new DelegateCommand(LoadedExecute);
    private void LoadedExecute()
    {
    }
    private void ReadExecute()
    {
      CardInserted();
    }
    public ICustomer? CurrentCustomer { get => _currentCustomer; set => SetProperty(ref _currentCustomer, value); }
    public bool EnabledBooking { get => _enabledBooking; set => SetProperty(ref _enabledBooking, value); }
    public bool VirtualCardEnabled { get => _virtualCardEnabled; set => SetProperty(ref _virtualCardEnabled, value); }
    public Visibility CloseMandatVisibility { get => _closeMandatVisibility; set => SetProperty(ref _closeMandatVisibility, value); }

    /// <summary>
    /// Links the view and this view model both ways, then subscribes four events for the object's
    /// lifetime. CardInserted is the only one that is removed and re-added later.
    /// </summary>
    public SellingViewModel(
      ISellingView view,
      IRegionManager parentManager,
      IEventAggregator eventAggregator,
      INavigationController navigationController,
      IContainerProvider containerProvider,
      IDataService dataService,
      IDialogService dialogService,
      ITerminalReader terminalReader)
    {
      _parentManager = parentManager;
      _eventAggregator = eventAggregator;
      _navigationController = navigationController;
      _containerProvider = containerProvider;
      _dataService = dataService;
      _dialogService = dialogService;
      _terminalReader = terminalReader;
      View = view;
      View.ViewModel = this;

      _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
      _eventAggregator.GetEvent<CardEjectedEvent>().Subscribe(CardEjected);
      _eventAggregator.GetEvent<CloseEvent>().Subscribe(CloseMandatExecute);
      _eventAggregator.GetEvent<SellMandantCardEvent>().Subscribe(Selling);
    }
    private async void CloseMandatExecute()
    {
      // The window exists only while GetVirtualNumberExecute shows it. Without it, a CloseEvent
      // does nothing.
      if (_mandatWindow != null)
      {
        _mandatWindow.Close();
        // Rebuilds the button region for whatever mandant the navigation controller holds once the
        // dialog has closed.
        SwitchMandant();
      }
    }

    /// <summary>
    /// Replaces the selling-button view with the one resolved from the container and initializes it
    /// with the current mandant's acceptance. The method returns right after starting the thread,
    /// so callers cannot rely on the swap having finished.
    /// </summary>
    public void SwitchMandant()
    {
      var buttonContentViewModel = ContainerLocator.Current.Resolve<ISellingButtonRegionViewModel>();
      // The work is marshalled to the UI thread with Invoke. The extra STA thread waits there
      // until the region swap is done. _scopeRegionManager must be set before this runs. A failure
      // of the swap is dropped on that thread, where it would otherwise end the program.
      var thread = new Thread(() =>
      {
        try
        {
          Application.Current.Dispatcher.Invoke(() =>
          {
            var region = _scopeRegionManager.Regions[KnownRegionNames.SellingButtonContentRegion];
            // Deactivates the views already in the region so that only the newly added view is
            // active.
            ViewsHelper.DeactivateActiveViews(region);
            // The true argument asks Prism for a scoped region manager. It is handed to the button
            // view model so that its nested regions register there and not in the parent manager.
            var scopedRegionManager = region.Add(buttonContentViewModel.View, null, true);
            region.Activate(buttonContentViewModel.View);
            buttonContentViewModel.ScopedRegionManager = scopedRegionManager;
            buttonContentViewModel.InitializeAsync(_navigationController.Mandant.Acceptance);
            // Also publishes SetMandantLabelEvent through the MandantLabel setter.
            MandantLabel= SetMandantLabel(_navigationController.Mandant.Acceptance);
          });
        }
        catch
        { }
      });

      thread.SetApartmentState(ApartmentState.STA);
      thread.Start();
    }

    private void CancelExecute()
    {
      // Clears the guard so the next read is accepted. The CardInserted subscription is not
      // restored here; CardEjected and the rejection paths do that.
      _cardStatusInserted = false;
      _eventAggregator.GetEvent<SellingViewResetEvent>().Publish();
    }

    private void ShowHelpExecute()
    {
    }

    /// <summary>
    /// Resets the display and swaps in a fresh ICustomer from the container. OldCard and
    /// OldAcceptance are left alone, so a pending data transfer survives the eject.
    /// </summary>
    private void CardEjected()
    {
      Message = "Karte lesen";

      CardNumber = string.Empty;
      IsOnBooking = false;
      EnabledBooking = false;
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      // Unsubscribing first leaves exactly one subscription, whether or not CardInserted was
      // subscribed before.
      _eventAggregator.GetEvent<CardInsertedEvent>().Unsubscribe(CardInserted);
      _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
      _cardStatusInserted = false;
    }

    /// <summary>
    /// Reads and classifies one card in this order: guard, reader metadata or a fallback to the
    /// typed number, acceptance check, mandant switch, old-card handling or transfer, then the
    /// status and owner check. Each rejection shows a message, re-subscribes and clears the guard.
    /// An accepted card, or a card from another club, stays locked until it is ejected or the read
    /// is cancelled.
    /// </summary>
    public async void CardInserted()
    {
      if (!IsActive) //Ist das Sell-panel active?
        return;
      lock (_insertLock)
      {
        if (_cardStatusInserted) //only once we want to go into that block
          return;
        _cardStatusInserted = true;
      }
      // Keeps further insert events out while this read runs asynchronously.
      _eventAggregator.GetEvent<CardInsertedEvent>().Unsubscribe(CardInserted);

      // Makes sure there is a customer object whose name fields can be set further down.
      if (CurrentCustomer == null)
      {
        CurrentCustomer = _containerProvider.Resolve<ICustomer>();
        EnabledBooking = false;
      }
      try
      {
        CardMetaData? card = null;
        Message = "Karte wird gelesen";
        try
        {
          // A null result with no typed CardNumber is rejected. A null result with a typed number,
          // for example one from GetNextFree, becomes metadata for the current mandant.
          card = _terminalReader.GetCardMetaData();
          if (card == null && string.IsNullOrWhiteSpace(CardNumber))
          {

            Message = "Keine gültige Karte gesteckt";
            _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            _cardStatusInserted = false;
            return;
          }
          if (card == null)
            card = new CardMetaData
            {
              Acceptance = _navigationController.Mandant.Acceptance,
              CardNumber = CardNumber,
              ClubId = this._navigationController.ClubId,
              CountryCode = "0049"
            };
          // TestValidCards parses the acceptance as an int. A non-numeric value throws and lands
          // in the catch below, which reads the card once more.
          if (!TestValidCards(card.Acceptance))
          {
            Message = "Keine gültige Karte gesteckt";
            _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            _cardStatusInserted = false;
            return;
          }
          // A number already entered takes priority over the number read from the card.
          if (string.IsNullOrWhiteSpace(CardNumber))
          {
            CardNumber = card.CardNumber;
          }
          // Acceptances not listed here leave the mandant and label unchanged for now; the switch
          // expression further down applies its default.
          switch (card.Acceptance)
          {
            case "23701002":
              MandantLabel = SetMandantLabel("23701002");
              _navigationController.Mandant = MandantType.FenroLin;
              break;
            case "23701003":
              MandantLabel = SetMandantLabel("23701003");
              _navigationController.Mandant = MandantType.FenroLinFlexi;
              break;
            case "21379010":
              MandantLabel = SetMandantLabel("21379010");
              _navigationController.Mandant = MandantType.HeideCard;
              break;
            case "43636301":
              MandantLabel = SetMandantLabel("43636301");
              _navigationController.Mandant = MandantType.KitzAlps;
              break;
          }
          // SwitchMandant only starts a thread, so this catch covers resolving the view model and
          // starting the thread, not the region swap itself.
          try
          {
            SwitchMandant();
          }
          catch
          { }
        }
        catch (Exception ex)
        {
          // After any failure in the block above, the reader is asked once more. This path takes
          // the card's own number, ignoring any typed one, and does not switch the mandant.
          card = _terminalReader.GetCardMetaData();
          if (card == null || !TestValidCards(card.Acceptance))
          {
            Message = "Keine gültige Karte gesteckt";
            _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            _cardStatusInserted = false;
            return;
          }
          CardNumber = card.CardNumber;
        }


        var isOldCard = false;
        // IsCardNotFenroLin decides whether the card must first have its data moved onto another
        // card.
        if (card != null)
          isOldCard = _dataService.IsCardNotFenroLin(card);
        else
        {
          card = new CardMetaData
          {
            Acceptance = _navigationController.Mandant.Acceptance,
            CardNumber = CardNumber,
            ClubId = this._navigationController.ClubId,
            CountryCode = "0049"
          };
          isOldCard = _dataService.IsCardNotFenroLin(card);
        }
        if (isOldCard)//checkt direkt, ob die gesteckte Karte KüstenCard oder andere Mandant ist
        {

          // Only the first old card is remembered. It stays until a transfer completes or the
          // outer catch clears it.
          if (string.IsNullOrWhiteSpace(_navigationController.OldCard))
          {
            this._navigationController.OldCard = CardNumber;
            this._navigationController.OldAcceptance = card.Acceptance;
          }

          //Hier wird alte Datenübernahme ermöglicht
          var statusResult = await _dataService.GetCardMetaData(card, true);
          // An old card with no sold data has nothing to transfer, so it is rejected.
          if (!statusResult.ExistSoldData)
          {
            Message = "Ungültige Karte";
            _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
            _cardStatusInserted = false;
            return;
          }
          Message = "Bitte eine KüstenCard stecken";
          // Asks for the target card, then re-arms the handler so the next insert is processed.
          _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter("Sie haben eine alte Karte gesteckt.\nBitte stecken Sie eine KÜSTENCARD zur Datenübernahme und Fortsetzung der Buchung!", labelHeight: 0));
          _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
          _cardStatusInserted = false;
          return;
        }
        else
        {
          if (!string.IsNullOrWhiteSpace(_navigationController.OldCard) && _navigationController.OldAcceptance == card.Acceptance) //Vorherige Akzeptanz und jetzige Akzeptanz sollen aber gleich sein!
          {//Wenn der Vorgang gestartet und unterbrochen worden ist, darf auch KüstenCard flexi geteiltes Akzeptanznumer gestecken werden.
            if (card.Acceptance == "23701003") //KüstenCard flexi => mehrfache part im Akzeptanznummber 2370100 | 3
            {
              // For acceptance 23701003 the first two digits of the card number must be 32 or
              // more. For example, "31…" gives 31 and is rejected, while "45…" passes. A
              // non-numeric prefix throws into the outer catch, which also clears the pending
              // transfer.
              if (Int32.Parse(card.CardNumber.Substring(0, 2)) < 32)
              {//Hier kann kein KüstenCard flexi stecken
                Message = "Sie haben KEINE KüstenCard flexi gesteckt";
                _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter($"Ungültige Karte",
                  showInMessageBox: true, labelHeight: 0));
                _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
                _cardStatusInserted = false;
                return;
              }
            }
            Message = "Bestehende Daten werden umgeschrieben..";
            // Moves the stored old card's data to the card number now held in _cardNumber, under
            // the new acceptance.
            await _dataService.ChangeCardData(_navigationController.OldCard, _cardNumber, card.Acceptance);
            Message = "Umschreibung abgeschlossen";
            // The transfer is done, so later cards are not taken as its target again.
            _navigationController.OldCard = null;
            _navigationController.OldAcceptance = null;

          }
          else
          if (!string.IsNullOrWhiteSpace(_navigationController.OldCard) && _navigationController.OldAcceptance != card.Acceptance)//Wenn der Vorgang gestartet ist mit Akzeptanz 23701002 und dann gestecket wird 23701003 oder vise versa
          {
            // A previous 23701003 with a new prefix below 32 is rejected, and any previous
            // 23701002 is rejected. For example, a previous 23701003 with a new prefix of 45 falls
            // through to the status check without a transfer, and OldCard is kept.
            if(Int32.Parse(card.CardNumber.Substring(0, 2)) < 32 && _navigationController.OldAcceptance == "23701003")
            {
              Message = "Sie haben KEINE KüstenCard flexi gesteckt";
              _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter($"Ungültige Karte!\nSie haben KEINE KüstenCard flexi gesteckt!",
                showInMessageBox: true, labelHeight: 0));
              _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
              _cardStatusInserted = false;
              return;
            }
            else if (_navigationController.OldAcceptance == "23701002")
            {
              Message = "Sie haben KEINE KüstenCard gesteckt";
              _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter($"Ungültige Karte!"
                , showInMessageBox: true, labelHeight: 0));
              _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
              _cardStatusInserted = false;
              return;
            }
          }
        }
        try
        {
          Message = "Prüfung läuft...";
          // Second status query. Its result is bound as Prop and drives both the owner check and
          // the name fields.
          Prop = await _dataService.GetCardMetaData(card, true);

          // A card owned by another club clears the names, disables booking and moves to round
          // registration. It returns without re-arming, so this card must be ejected before the
          // next read.
          if (Prop.Owner != this._navigationController.ClubId)
          {
            Prop.Message = "Karte ist nicht Ihrem Club zugeordnet!";
            Message = Prop.Message;
            Prop.Name = string.Empty;
            Prop.FirstName = string.Empty;
            RaisePropertyChanged(nameof(CurrentCustomer));
            _eventAggregator.GetEvent<ChangeSellingButtonEvent>().Publish(card.Acceptance);
            EnabledBooking = false;
            _eventAggregator.GetEvent<GotoRegisterRoundEvent>().Publish();

            return;
          }
          Message = Prop.Message;

          // Unknown acceptances fall back to FenroLin, the same default that SetMandantLabel
          // uses.
          _navigationController.Mandant = card.Acceptance switch
          {
            "23701002" => MandantType.FenroLin,
            "23701003" => MandantType.FenroLinFlexi,
            "21379010" => MandantType.HeideCard,
            "43636301" => MandantType.KitzAlps,
            _ => MandantType.FenroLin
          };
          MandantLabel = SetMandantLabel(card.Acceptance);
          // Called without being awaited, so its customer lookup and IsOnBooking update may finish
          // after the lines below have run.
          GetVirtualCard(card.CardNumber);
          // The virtual-card option is switched off only for acceptance 43636301.
          VirtualCardEnabled = card.Acceptance != "43636301";
          // An unsold card of this club gets blank names. Otherwise the names are copied only when
          // at least one of them is present.
          if (!Prop.ExistSoldData && Prop.Owner == _navigationController.ClubId)
          {
            Prop.Name = string.Empty;
            Prop.FirstName = string.Empty;
          }
          else
          if (!string.IsNullOrWhiteSpace(Prop.FirstName) || !string.IsNullOrWhiteSpace(Prop.Name))
          {
            CurrentCustomer.LastName = Prop.Name;
            CurrentCustomer.FirstName = Prop.FirstName;
          }
          // A sold card keeps the guard set and booking disabled.
          if (Prop.ExistSoldData)
          {
            Message = "Karte ist schon verkauft";
            EnabledBooking = false;
          }
          RaisePropertyChanged(nameof(CurrentCustomer));
          _eventAggregator.GetEvent<ChangeSellingButtonEvent>().Publish(card.Acceptance);
        }
        catch (Exception ex)
        {
          // Failures of the status query are shown as the message text, and the handler is
          // re-armed.
          Message = ex.Message;
          _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
          _cardStatusInserted = false;
        }
      }
      catch (Exception ex)
      {
        // Any other failure shows the message and stack trace, drops the pending old-card transfer
        // and re-arms the handler.
        MessageBox.Show($"{ex.Message}\n\n{ex.StackTrace}");
        _navigationController.OldAcceptance = null;
        _navigationController.OldCard = null;

        _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter($"Vorgang abgebrochen!\nBitte den Vorgang wiederholen!"
          , showInMessageBox: true, labelHeight: 5));
        _eventAggregator.GetEvent<CardInsertedEvent>().Subscribe(CardInserted);
        _cardStatusInserted = false;
      }
    }

    /// <summary>
    /// Maps an acceptance string to its display label. Any value not listed, including null, yields
    /// "KüstenCard".
    /// </summary>
    public string SetMandantLabel(string acceptance)
    {
      return acceptance switch
      {
        "23701002" => "KüstenCard",
        "23701003" => "KüstenCard Flexi",
        "21379010" => "Heide-Golf-Card",
        "43636301" => "KitzAlps",
        _ => "KüstenCard"
      };
    }

    /// <summary>
    /// Sells only for the integer acceptance 43636301, passing along the MetaTag's sell price.
    /// Every other acceptance is ignored.
    /// </summary>
    private async void Selling(MetaTag metaTag)
    {
      if (!IsActive) //Ist das Sell-panel active?
        return;
      var acceptance = metaTag.Acceptance;
      switch (acceptance)
      {
        case 43636301:
          SellKitzAlps(metaTag.SellPrice);
          break;
      }
    }
    public CardStatusResponse Prop { get => _prop; set => SetProperty(ref _prop, value); }

    /// <summary>
    /// Returns true when the parsed acceptance equals Item1 of any MandantenList entry. For
    /// example, "21379010" matches only if 21379010 is listed. Empty or non-numeric input throws.
    /// </summary>
    private bool TestValidCards(string acceptance)
    {
      var acc = int.Parse(acceptance);
      if (_navigationController.MandantenList.Any(item => item.Item1 == acc))
      {
        return true;
      }
      return false;
    }

    public IShellViewModel? MainShellViewModel { get; set; }
    public IRegionManager? ScopedRegionManager { get => _scopeRegionManager; set => SetProperty(ref _scopeRegionManager, value); }

    /// <summary>
    /// Opens the modal "MessageDialog" with a single "message" parameter and ignores its result.
    /// </summary>
    private void ShowMessage(string messageDlg)
    {
      var parameter = new DialogParameters
      {
        { "message", messageDlg }
      };

      _dialogService.ShowDialog("MessageDialog", parameter, r =>
      {
      });
    }

    /// <summary>
    /// Setting true also enables booking. Setting false leaves EnabledBooking as it was.
    /// </summary>
    public bool IsOnBooking { get => _isOnBooking; 
      set 
      {
        SetProperty(ref _isOnBooking, value);
        if (_isOnBooking)
          EnabledBooking = true;
      }
    }
    public IView View { get; set; }
    /// <summary>
    /// Publishes SetMandantLabelEvent on every assignment, even when the value does not change.
    /// </summary>
    public string MandantLabel { get => _mandantLabel; set { SetProperty(ref _mandantLabel, value); _eventAggregator.GetEvent<SetMandantLabelEvent>().Publish(_mandantLabel); } }
    public string SecondRow { get => _secondRow; set => SetProperty(ref _secondRow, value); }
    public string Message { get => _message; set => SetProperty(ref _message, value); }
    public string CardNumber {
      get => _cardNumber;
      set
      {
        SetProperty(ref _cardNumber, value);
      }
    }
    public bool LayoutEnabled { get => _layoutEnabled; set => SetProperty(ref _layoutEnabled, value); }
    /// <summary>
    /// Set by CreateBonHelperAndGenerateReceipt and started as a file by PrintBelegExecute.
    /// </summary>
    public string BelegName { get; private set; }

    /// <summary>
    /// ShowDialog blocks until the mandant window closes, whether through CloseEvent or otherwise.
    /// The next free number is then taken for FenroLin or FenroLinFlexi, and every other mandant
    /// uses HeideCard's value.
    /// </summary>
    private async void GetVirtualNumberExecute()
    {
      CardNumber = string.Empty;
      _mandatWindow = new Views.MandatViewWindow();
      _mandatWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
      var mandatenViewModel = ContainerLocator.Current.Resolve<IMandatViewModel>();
      _mandatWindow.MandantenView.DataContext = mandatenViewModel;
      _mandatWindow.ShowDialog();
      _mandatWindow = null;
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      if (_navigationController.Mandant == MandantType.FenroLin)
      {
        CardNumber = await _dataService.GetNextFree(MandantType.FenroLin.Value);
      }
      else
      if (_navigationController.Mandant == MandantType.FenroLinFlexi)
        CardNumber = await _dataService.GetNextFree(MandantType.FenroLinFlexi.Value);
      else
        CardNumber = await _dataService.GetNextFree(MandantType.HeideCard.Value);

      Message = "Prüfung läuft...";
      await Task.Delay(2000);

      // Enables customer data entry only after the fetched number and the two-second pause.
      LayoutEnabled = true;
      Message = "Bitte Kundendaten eingeben";
      _card = null;
    }
    /// <summary>
    /// UseShellExecute opens BelegName with the program the system associates with it, passing the
    /// current mandant's acceptance as the argument. Failures, such as an empty name, are shown in
    /// an information box.
    /// </summary>
    private void PrintBelegExecute()
    {
      try
      {
        var psi = new ProcessStartInfo
        {
          FileName = BelegName,
          Arguments = this._navigationController.Mandant.Acceptance,
          UseShellExecute = true
        };

        Process.Start(psi);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Information);
      }
    }

    /// <summary>
    /// Looks up customer and card only when CardNumber is exactly 8 characters long. A customer
    /// with an Id above 0 counts as existing and sets IsOnBooking, which in turn enables booking. A
    /// null CardNumber throws here and ends up as Message.
    /// </summary>
    public async void GetVirtualCard(object cardNumber)
    {
      
      try
      {

        if (CardNumber.Length == 8)
        {
          CurrentCustomer = await _dataService.GetCustomerByCard(CardNumber, _navigationController.Mandant);
          _card = await _dataService.GetCard(CardNumber, _navigationController.Mandant);
        }
        if (CurrentCustomer != null && CurrentCustomer.Id > 0)
        {

          IsOnBooking = true;
        }
      }
      catch (Exception ex)
      {
        Message = ex.Message;
      }
    }

    public async void SellFenroLinFlexi()
    {
      // Placeholder result that both branches below replace.
      var resPin = (true, string.Empty);
      if (IsOnBooking)
        resPin = await _dataService.SellFenroLinFlexi(CardNumber, CurrentCustomer, 5, 5M);
      else
        resPin = await _dataService.SellFenroLinFlexi(CardNumber, CurrentCustomer);
      ShowMessage("Buchung erfolgreich abgeschlossen");
      // Must run before CurrentCustomer is replaced, because the receipt copies the current card
      // number and customer.
      CreateBonHelperAndGenerateReceipt(resPin, 99.00M);
      if (!string.IsNullOrWhiteSpace(BelegName))
        PrintBelegExecute();
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      Message = "Karte lesen";

    }

    /// <summary>
    /// KitzAlps is much simular like KüstenCardFlexi, but data will be entered directly at the POS!
    /// </summary>
    public async void SellKitzAlps(decimal metaTagSellPrice)
    {
      // The MetaTag price is used for both the booking and the receipt.
      var resPin = await _dataService.SellKitzAlpsCard(CardNumber, CurrentCustomer, metaTagSellPrice);
      ShowMessage("Buchung erfolgreich abgeschlossen");
      CreateBonHelperAndGenerateReceipt(resPin, metaTagSellPrice);
      if (!string.IsNullOrWhiteSpace(BelegName))
        PrintBelegExecute();
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      Message = "Karte lesen";
    }
    public async void SellHeideGolfCard()
    {
      var resPin = await _dataService.SellHeideGolfCard(CardNumber, CurrentCustomer);
      ShowMessage("Buchung erfolgreich abgeschlossen");
      CreateBonHelperAndGenerateReceipt(resPin, 139.00M);
      if (!string.IsNullOrWhiteSpace(BelegName))
        PrintBelegExecute();
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      Message = "Karte lesen";
    }

    public async void SellFenroLinMaxi()
    {
      var resPin = await _dataService.SellFenroLinMaxi(CardNumber, CurrentCustomer);
      ShowMessage("Buchung erfolgreich abgeschlossen");
      CreateBonHelperAndGenerateReceipt(resPin, 185.00M);
      if (!string.IsNullOrWhiteSpace(BelegName))
        PrintBelegExecute();
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      Message = "Karte lesen";
    }

    public async void SellFenroLinMini()
    {
      var resPin = await _dataService.SellFenroLinMini(CardNumber, CurrentCustomer);
      ShowMessage("Buchung erfolgreich abgeschlossen");
      CreateBonHelperAndGenerateReceipt(resPin, 119.00M);
      if (!string.IsNullOrWhiteSpace(BelegName))
        PrintBelegExecute();
      CurrentCustomer = _containerProvider.Resolve<ICustomer>();
      Message = "Karte lesen";
    }

    /// <summary>
    /// Builds the receipt from the current card number and customer, and the result's second item,
    /// then stores the returned file name in BelegName for printing.
    /// </summary>
    private void CreateBonHelperAndGenerateReceipt((bool, string) resPin, decimal price)
    {
      var bonHelper = new ReceiptHelper(this._navigationController, this._dataService)
      {
        CardNumber = CardNumber,
        CurrentCustomer = CurrentCustomer
      };
      BelegName = bonHelper.CreateReceipt(price, resPin.Item2);
    }
  }
}
