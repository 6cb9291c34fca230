/*
 * Drives the manual booking screen. The user picks a programme from the club's mandate list, and a
 * card number arrives through CardNumberEvent. A background lookup then loads the card status into
 * Prop, and CanExecute combines it with the programme and the club's 9-round setting to enable
 * booking code "3" (18-hole flag) and code "9" (9-hole flag). BookExecute saves the manual access
 * through IDataService, shows the outcome in a message box and, like CancelExecute, puts the
 * register view back into the main region. A refused card publishes EnterNewCardEvent, which
 * ShowEnterNewCardDialog turns into a timed message in the scoped message region.
 */
using RegisterRound.Views;
using RegisterRound.Events;

using Prism.Commands;
using Prism.Ioc;
using Prism.Navigation.Regions;
using Prism.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using System.ComponentModel;
using Prism.Events;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Threading.Tasks;
using System.Threading;


namespace RegisterRound.ViewModels
{
    public class ManualBookViewModel : ViewModelBase, IManualBookViewModel, IViewModelFirst
    {
        private readonly INavigationController _navigationController;

        private readonly IDataService _dataService;
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDialogService _dialogService;

        private ICommand _selectMandantCommand;
        private ICommand _bookOperation3Command;
        private ICommand _bookOperation9Command;
        private ICommand _textChangedCommand;
        private ICommand _cancelCommand;

        public ICommand SelectMandantCommand =>
            _selectMandantCommand ?? (_selectMandantCommand = new DelegateCommand<Mandate>(SelectMandantExecute));

        public ICommand BookOperation3Command =>
            _bookOperation3Command ?? (_bookOperation3Command = new DelegateCommand(Book3Execute));

        public ICommand CancelCommand =>
            _cancelCommand ?? (_cancelCommand = new DelegateCommand(CancelExecute));

        private void Book3Execute()
        {
            BookExecute("3");
        }

        public ICommand BookOperation9Command =>
            _bookOperation9Command ?? (_bookOperation9Command = new DelegateCommand(Book9Execute));

        private void Book9Execute()
        {
            BookExecute("9");
        }

        /// <summary>
        /// Region manager for this view's own regions, set from outside; the card-number and
        /// message regions are looked up in it.
        /// </summary>
        private IRegionManager _scopedRegionManager;

        private string _cardAppMandant;
        private string _mandantLabel;
        private string _globalParameter;
        private string _message;
        /// <summary>
        /// Acceptance number of the chosen programme. It stays null until a programme is selected,
        /// which blocks both CanExecute and the card lookup.
        /// </summary>
        private int? _mandant;
        private CardStatusResponse _prop;
        private string _cardNumber;
        /// <summary>
        /// True while BookExecute is saving, so CanExecute refuses a second booking meanwhile.
        /// </summary>
        private bool _isBookRunning;
        private bool _isInputEnabled;

        /// <summary>
        /// Decides whether booking code sa may go ahead for the loaded card, and writes Message on
        /// the way, so calling it changes what the user sees. It needs a selected programme, a card
        /// number of at least 8 characters, no booking in progress and a loaded Prop. A closed card
        /// returns false and shows the lock note.
        /// </summary>
        private bool CanExecute(string sa)
        {
            if (_mandant == null ||
                string.IsNullOrWhiteSpace(_cardNumber) ||
                _cardNumber.Length < 8 ||
                _isBookRunning)
                return false;

            if (Prop == null)
                return false;

            if (Prop.IsCardClosed)
            {
                Message = "Karte ist gesperrt " + Prop.Message;
                return false;
            }

            if (Prop.Is18LochRoundsAllowed || Prop.Is9LochRoundsAllowed)
                Message = "Prüfung abgeschlossen. Buchung möglich.";
            bool only9HolesLeft;
            switch (sa)
            {
                case "3":
                    // Code "3" needs 18-hole rounds allowed and access allowed.
                    return Prop.Is18LochRoundsAllowed ? Prop.IsAccessAllowed : false;
                case "9":
                    // True only when 18 holes are not allowed, 9 are, and access is allowed.
                    // Example: Is18=false, Is9=true, IsAccessAllowed=true gives true; Is18=true
                    // gives false whatever the rest.
                    only9HolesLeft = (Prop.Is18LochRoundsAllowed || !Prop.Is9LochRoundsAllowed ? false : Prop.IsAccessAllowed);
                    if (only9HolesLeft)
                    {
                        // For every programme but FenroLinFlexi the note depends on the club's
                        // Is9RoundsAllowed setting; FenroLinFlexi gets no note here.
                        if (Convert.ToInt32(_mandant) != MandantType.FenroLinFlexi.Value)
                        {
                            Message = _navigationController.Is9RoundsAllowed ? "Nur noch 9-Loch Runde möglich" : "9-Loch Runden werden im Club nicht angeboten";
                        }
                    }
                    // FenroLinFlexi ignores the club's 9-round setting; every other programme also
                    // needs that setting.
                    if (Convert.ToInt32(_mandant) != MandantType.FenroLinFlexi.Value)
                    {
                        return Prop.Is9LochRoundsAllowed && _navigationController.Is9RoundsAllowed &&
                            Prop.IsAccessAllowed;
                    }
                    else return Prop.Is9LochRoundsAllowed && Prop.IsAccessAllowed;
                // "A" always passes; BookExecute then saves nothing and only returns to the
                // register view.
                case "A":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shows the message control with the given parameter in the scoped
        /// MessageControlContentRegion. With a positive Timeout, the OK button is hidden and the
        /// active views are deactivated after the delay. If ReOpenView is also set, the register
        /// view is placed in the main region. With a Timeout of zero or less, the method returns
        /// right after activation.
        /// </summary>
        private async void ShowEnterNewCardDialog(DialogMessageParameter dialogMessageParameter)
        {
            IMessageControlViewModel messageControlViewModel = _containerProvider.Resolve<IMessageControlViewModel>();
            messageControlViewModel.Parameter = dialogMessageParameter;

            var region = _scopedRegionManager.Regions[KnownRegionNames.MessageControlContentRegion];
            // Passing true creates a new region-manager scope for the control; that scope is
            // handed to the control below.
            var scopedRegionManager = region.Add(messageControlViewModel.View, null, true);

            ViewsHelper.DeactivateActiveViews(region);
            region.Activate(messageControlViewModel.View);

            messageControlViewModel.ScopedRegionManager = scopedRegionManager;
            if (dialogMessageParameter.Timeout > 0)
            {
                messageControlViewModel.OkButtonVisibility = Visibility.Collapsed;
                // Awaiting the delay frees the UI thread; the rest of the method resumes once the
                // timeout has passed.
                await Task.Delay(dialogMessageParameter.Timeout);
                ViewsHelper.DeactivateActiveViews(region);

                if (dialogMessageParameter.ReOpenView == true)
                {
                    var registerViewModel = _containerProvider.Resolve<IRegisterViewModel>();
                    var regionParent = _regionManager.Regions[KnownRegionNames.MainContentRegion];
                    ViewsHelper.DeactivateActiveViews(region);
                    var registerScopedRegionManager = regionParent.Add(registerViewModel.View, null, true);
                    regionParent.Activate(registerViewModel.View);
                    registerViewModel.ScopedRegionManager = registerScopedRegionManager;
                }
            }
        }

        /// <summary>
        /// Wires the services and binds the view to this view model. It subscribes to
        /// EnterNewCardEvent on the UI thread, and builds one ISingleMandantBookViewModel per
        /// mandate returned for the club.
        /// </summary>
        public ManualBookViewModel(IManualBookView view, INavigationController navigationController, IDataService dataService, IContainerProvider containerProvider, IRegionManager regionManager, IEventAggregator eventAggregator, IDialogService dialogService)
        {
            _navigationController = navigationController;
            _dataService = dataService;
            _containerProvider = containerProvider;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;

            View = view;
            View.ViewModel = this;

            SelectedDate = DateTime.Now;
            Is21379010 = true;

            _eventAggregator.GetEvent<EnterNewCardEvent>().Subscribe(ShowEnterNewCardDialog, ThreadOption.UIThread);
            var mandates = _dataService.GetMandates(_navigationController.ClubId);
            MandantList = new List<ISingleMandantBookViewModel>();
            // firstMandate keeps the first mandate so that a club with exactly one programme can
            // be selected automatically.
            int count = 0; Mandate firstMandate = null;

            foreach (var item in mandates)
            {
                if (count == 0) { firstMandate = item; }
                count++;
                // Each list entry is resolved from the container and filled from one mandate; the
                // mandate's Title goes into Path.
                var single = ContainerLocator.Container.Resolve<ISingleMandantBookViewModel>();

                single.Acceptance = item.Acceptance;
                single.Name = item.Name;
                single.Path = item.Title;
                MandantList.Add(single);

            }

            // These two subscriptions give no thread option, so their handlers run on the
            // publisher's thread.
            _eventAggregator.GetEvent<MandateChanged>().Subscribe(SelectMandantExecute);

            _eventAggregator.GetEvent<CardNumberEvent>().Subscribe(TextChangedExecute);

            // At this point ScopedRegionManager is normally still unset. The view setup inside
            // SelectMandantExecute then fails into its catch, but _mandant is still assigned; the
            // ScopedRegionManager setter selects the programme again once the region is there.
            if (MandantList.Count == 1)
            {
                SelectMandantExecute(firstMandate);
            }

        }

        public IView View { get; set; }

        public CardStatusResponse Prop { get => _prop; set => SetProperty(ref _prop, value); }
        /// <summary>
        /// Saves a manual access for code "3" or "9" with the programme, the card number from the
        /// card-number control, the club, the date and the names. Code "A" skips saving. Input is
        /// disabled first, and every path ends in CancelExecute, which leaves this screen.
        /// </summary>
        private async void BookExecute(string sa)
        {
            IsInputEnabled = false;
            if (sa != "A")
            {
                _isBookRunning = true;
                // An empty card number is reported as a failed booking without calling the data
                // service.
                if (!string.IsNullOrWhiteSpace(_cardNumberViewModel.CardNumber))
                {
                    // _mandant.ToString() gives the Acceptance number as text, or an empty string
                    // while no programme is set.
                    if (!await _dataService.SaveManuallAccess(sa, _mandant.ToString(),
                       _cardNumberViewModel.CardNumber, _navigationController.ClubId, SelectedDate, LastName, FirstName))
                    {
                        MessageBox.Show("Buchung des manuellen Zutrittes fehlgeschlagen!", "", MessageBoxButton.OK, MessageBoxImage.Information);

                    }
                    else
                    {
                        MessageBox.Show("Buchung erfolgreich abgeschlossen!", "", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                else
                {
                    MessageBox.Show("Buchung des manuellen Zutrittes fehlgeschlagen!", "", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            _isBookRunning = false;


            CancelExecute();
        }

        /// <summary>
        /// Detaches this view model from its view. It then deactivates whatever is active in
        /// MainContentRegion and adds and activates the register view there with its own scoped
        /// region manager.
        /// </summary>
        private void CancelExecute()
        {
            View.ViewModel = null;

            var registerViewModel = _containerProvider.Resolve<IRegisterViewModel>();
            var regionParent = _regionManager.Regions[KnownRegionNames.MainContentRegion];
            ViewsHelper.DeactivateActiveViews(regionParent);

            var scopedRegionManager = regionParent.Add(registerViewModel.View, null, true);
            regionParent.Activate(registerViewModel.View);
            registerViewModel.ScopedRegionManager = scopedRegionManager;
        }
        /// <summary>
        /// Converts the mandate's Acceptance to int and maps it to _cardAppMandant. Each case pairs
        /// two codes that give the first code of the pair; for example "21379002" gives "13092".
        /// Unlisted codes give an empty string.
        /// </summary>
        private void SelectMandantExecute(Mandate mandant)
        {
            _mandant = Convert.ToInt32(mandant.Acceptance);

            _cardAppMandant = string.Empty;
            MandantType? type = null;
            switch (_mandant.ToString())
            {
                case "13091":
                case "43636301":
                    _cardAppMandant = "13091";
                    type = MandantType.GardeVex;
                    break;

                case "13092":
                case "21379002":
                    _cardAppMandant = "13092";
                    break;

                case "13093":
                case "21379010":
                    _cardAppMandant = "13093";
                    type = MandantType.PrinoLin;
                    break;

                case "13094":
                case "21379030":
                    _cardAppMandant = "13094";
                    break;

                case "13095":
                case "21379050":
                    _cardAppMandant = "13095";
                    break;

                case "14281":
                case "22848001":
                    _cardAppMandant = "14281";
                    break;

                case "15001":
                case "23730001":
                    _cardAppMandant = "15001";
                    break;

                case "15041":
                case "23824001":
                    _cardAppMandant = "15041";
                    break;

                case "15042":
                case "23824002":
                    _cardAppMandant = "15042";
                    break;

                case "15043":
                case "23824003":
                    _cardAppMandant = "15043";
                    break;

                case "15290":
                case "14669000":
                    _cardAppMandant = "15290";
                    break;

                case "15711":
                case "23701001":
                    _cardAppMandant = "15711";
                    break;

                case "15712":
                case "23701002":
                    _cardAppMandant = "15712";
                    type = MandantType.FenroLin;
                    break;

                case "15713":
                case "23701003":
                    _cardAppMandant = "15713";
                    type = MandantType.FenroLinFlexi;
                    break;

                case "15714":
                case "23701004":
                    _cardAppMandant = "15714";
                    break;

                case "16361":
                case "24306001":
                    _cardAppMandant = "16361";
                    break;
                case "19710":
                case "63071000":
                    _cardAppMandant = "19710";
                    break;
                default:
                    _cardAppMandant = string.Empty;
                    type = MandantType.FenroLin;

                    break;
            }

            // Any exception in these steps only clears the label; a label already published before
            // the failure is not withdrawn.
            try
            {

                MandantLabel = mandant.Name;

                _eventAggregator
                    .GetEvent<SetMandantLabelEvent>()
                    .Publish(MandantLabel);

                // The control resolved here becomes the card-number source for BookExecute,
                // TextChangedExecute and the refusal message.
                _cardNumberViewModel = ContainerLocator.Current.Resolve<ICardNumberControlViewModel>();
                var cardNumberRegion = ScopedRegionManager.Regions[KnownRegionNames.CardNumberControlContentRegion];
                ViewsHelper.DeactivateActiveViews(cardNumberRegion);

                var cardNumberScopedRegionManager = cardNumberRegion.Add(_cardNumberViewModel.View, null, true);
                cardNumberRegion.Activate(_cardNumberViewModel.View);
                _cardNumberViewModel.ScopedRegionManager = cardNumberScopedRegionManager;
            }
            catch (Exception)
            {
                MandantLabel = string.Empty;
            }

        }
        /// <summary>
        /// Bindable flag that the constructor sets to true; nothing else in this class changes it.
        /// </summary>
        public bool Is21379010
        {
            get => _is21379010;
            set => SetProperty(ref _is21379010, value);
        }
        private bool _is21379010;

        /// <summary>
        /// Handles each card number from CardNumberEvent. Text shorter than 8 characters, such as
        /// "1234567", clears Prop and shows the length note. Without a programme, or with an empty
        /// value in the card-number control, it stops without a message. Otherwise the card is
        /// looked up on a BackgroundWorker, so the blocking .Result wait does not run on the
        /// calling thread.
        /// </summary>
        public void TextChangedExecute(string parameter)
        {
            _globalParameter = parameter;
            _cardNumber = parameter;

            if (string.IsNullOrEmpty(parameter) || parameter.Length < 8)
            {
                Prop = null;
                Message = "Karten-Nr. muss 8-stellig sein";
                CommandManager.InvalidateRequerySuggested();
                return;
            }
            if (_mandant == null) { return; }

            if (string.IsNullOrWhiteSpace(_cardNumberViewModel.CardNumber)) { return; };

            Message = "Karte wird geprüft...";
            BackgroundWorker bg = new();
            try
            {
                bg.DoWork += (object o, DoWorkEventArgs args) =>
                {
                    var result = _dataService.GetCardMetaData(
                        new CardMetaData()
                        {
                            Acceptance = _mandant.GetValueOrDefault().ToString(),
                            CardNumber = _cardNumberViewModel.CardNumber,
                            ClubId = _navigationController.ClubId
                        }, false).Result;

                    // The lookup result reaches the completed handler through args.Result.
                    args.Result = result;
                    bg.WorkerSupportsCancellation = true;
                    // The result handler is attached inside DoWork, after the lookup has returned
                    // and before the worker completes.
                    bg.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs args)
                   =>
                    {

                        try
                        {
                            // A result that is not a CardStatusResponse leaves Prop null and ends
                            // here, so the booking flags keep their previous values.
                            Prop = args.Result as CardStatusResponse;
                            if (Prop == null) return;
                            LastName = Prop.Name;
                            FirstName = Prop.FirstName;

                            // The button flags follow CanExecute, which also holds the club's
                            // 9-round setting, and its Message side effect.
                            AssignIsBookingEnabled("3", Prop.Is18LochRoundsAllowed);
                            AssignIsBookingEnabled("9", Prop.Is9LochRoundsAllowed);

                            // Asks WPF to query again the CanExecute state of command-bound
                            // controls.
                            CommandManager.InvalidateRequerySuggested();
                            IsInputEnabled = true;
                            SetMessageAndDialog();
                        }
                        catch
                        {
                            // Any exception while applying the result falls back to the generic
                            // error note and re-enables input.
                            SetDefaultErrorMessage();
                        }
                    };

                };
                bg.RunWorkerAsync();
            }
            finally
            {
                bg?.Dispose();
            }
        }

        /// <summary>
        /// Combines CanExecute with the card flag. Example: code "9" with Is9 true, on a programme
        /// other than FenroLinFlexi in a club without 9-round play, gives false. Any code other
        /// than "3" sets the 9-hole flag.
        /// </summary>
        private void AssignIsBookingEnabled(string code, bool isAllowed)
        {
            var value = CanExecute(code) && isAllowed;

            if (code == "3")
                IsBooking3Enabled = value;
            else
                IsBooking9Enabled = value;
        }

        /// <summary>
        /// A null Prop.Message is turned into an empty string so that StartsWith has a string to
        /// test. An allowed, open card whose message does not start with the expiry text keeps its
        /// booking flags. Otherwise the flags are cleared and the refusal message is published.
        /// </summary>
        private void SetMessageAndDialog()
        {
            Prop.Message ??= string.Empty;
            if (Prop.IsAccessAllowed && !Prop.IsCardClosed && !Prop.Message.StartsWith("Karte ist abgelaufen"))
            {
                // A card with only 9 holes left keeps the note that CanExecute set.
                if (Prop.Is18LochRoundsAllowed || !Prop.Is9LochRoundsAllowed)
                    Message = Prop.Message == "Karte ungültig" ? Prop.Message : "Prüfung abgeschlossen";
            }
            else
            {
                SetErrorStateAndShowDialog(Prop.Message);
            }
        }

        /// <summary>
        /// Shows the message and clears both booking flags. A non-blank message is published on
        /// EnterNewCardEvent, which ShowEnterNewCardDialog handles. If the card number is not a
        /// valid int, int.Parse throws and the caller's catch shows the default error note instead.
        /// </summary>
        private void SetErrorStateAndShowDialog(string message)
        {
            Message = message;
            DialogParameters parameters = new DialogParameters { { "message", Message } };

            IsBooking3Enabled = false;
            IsBooking9Enabled = false;

            if (!string.IsNullOrWhiteSpace(Message))
            {
                _eventAggregator.GetEvent<EnterNewCardEvent>().Publish(new DialogMessageParameter(Message, 5000, System.Windows.Visibility.Visible, true, int.Parse(_cardNumberViewModel.CardNumber), _mandant.GetValueOrDefault()));
            }
        }

        private void SetDefaultErrorMessage()
        {
            Message = "Karte unbekannt oder Buchung nicht erlaubt";
            CommandManager.InvalidateRequerySuggested();
            IsInputEnabled = true;
        }

        /// <summary>
        /// Clears only the stored last card text; _cardNumber keeps its value.
        /// </summary>
        public void SetGlobalParameter()
        {
            _globalParameter = null;
        }
        /// <summary>
        /// Opens the "ChooseRound" dialog with an empty message and the current booking flags as
        /// enabled18 and enabled9. Booking is subscribed before the dialog opens, so the
        /// BookingEvent that the dialog publishes for "3" or "9" triggers the booking. Any result
        /// other than OK sets _dataType to "C".
        /// </summary>
        private async void ShowChooseRoundDialog()
        {
            var message = "";
            var enabled18 = isBooking3Enabled;
            var enabled9 = isBooking9Enabled;
            DialogParameters parameters = new DialogParameters { { "message", message }, { "enabled18", enabled18 }, { "enabled9", enabled9 } };
            _eventAggregator.GetEvent<BookingEvent>().Subscribe(Booking);
            _dialogService.ShowDialog("ChooseRound", parameters, r =>
       {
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

        /// <summary>
        /// Books through the data service with the card number and the loaded card's names, email
        /// and acceptance, then unsubscribes itself. A null code returns early and leaves the
        /// subscription in place.
        /// </summary>
        private void Booking(string cmdType)
        {
            if (cmdType == null) return;

            if (_cardNumberViewModel?.CardNumber != null)
                _dataService.BookingAccess(_cardNumberViewModel?.CardNumber, cmdType, _prop.Name, _prop.FirstName, _prop.Email, _prop.Acceptance);

            _eventAggregator.GetEvent<BookingEvent>().Unsubscribe(Booking);
        }

        public bool IsInputEnabled
        {
            get => _isInputEnabled;
            set => SetProperty(ref _isInputEnabled, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string MandantLabel
        {
            get => _mandantLabel;
            set => SetProperty(ref _mandantLabel, value);
        }

        public IRegionManager ScopedRegionManager
        {
            get => _scopedRegionManager;
            set
            {
                SetProperty(ref _scopedRegionManager, value);
                // A club's only programme, chosen in the constructor, gets its card-number control
                // now that the region can be reached.
                if (MandantList?.Count == 1)
                    SelectMandantExecute(new Mandate { Acceptance = MandantList[0].Acceptance, Name = MandantList[0].Name });
            }
        }


        private DateTime selectedDate;
        public DateTime SelectedDate
        {
            get => selectedDate;
            set => SetProperty(ref selectedDate, value);
        }

        private string firstName;
        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        private string lastName;
        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        private bool isBooking9Enabled;
        public bool IsBooking9Enabled
        {
            get => isBooking9Enabled;
            set => SetProperty(ref isBooking9Enabled, value);
        }

        private bool isBooking3Enabled;
        public bool IsBooking3Enabled
        {
            get => isBooking3Enabled;
            set => SetProperty(ref isBooking3Enabled, value);
        }

        private List<ISingleMandantBookViewModel> _mandantList;
        public List<ISingleMandantBookViewModel> MandantList
        {
            get => _mandantList;
            set => SetProperty(ref _mandantList, value);
        }

        /// <summary>
        /// Set to "C" by ShowChooseRoundDialog when the dialog ends with any result other than OK.
        /// </summary>
        private string _dataType;

        private ICardNumberControlViewModel _cardNumberViewModel;

        /// <summary>
        /// Applies a card lookup result in the same steps as the handler attached in
        /// TextChangedExecute: fill Prop and the names, set both booking flags, re-enable input,
        /// then set the message or the refusal message.
        /// </summary>
        private void OnCardCheckCompleted(object o, RunWorkerCompletedEventArgs args)
        {
            try
            {
                Prop = args.Result as CardStatusResponse;
                if (Prop == null) return;
                LastName = Prop.Name;
                FirstName = Prop.FirstName;

                AssignIsBookingEnabled("3", Prop.Is18LochRoundsAllowed);
                AssignIsBookingEnabled("9", Prop.Is9LochRoundsAllowed);

                CommandManager.InvalidateRequerySuggested();
                IsInputEnabled = true;
                SetMessageAndDialog();
            }
            catch
            {
                SetDefaultErrorMessage();
            }
        }
    }

}
