/*
 * Holds the text of a card number box and publishes it on CardNumberEvent once it is exactly eight
 * characters long. The view writes CardNumber on every change and then runs TextChangedCommand if
 * it can execute. The constructor sets itself as the view's view model, which becomes the view's
 * DataContext.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using RegisterRound.Events;
using SystemCard.Base.Regions;

namespace RegisterRound.ViewModels
{
    public class CardNumberControlViewModel : ViewModelBase, ICardNumberControlViewModel
    {
        private readonly IEventAggregator _eventAggregator;

        private IRegionManager _scopedRegionManager;

        public CardNumberControlViewModel(Views.ICardNumberControlView view, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            View = view;
            View.ViewModel = this;
        }

        private string _cardNumber;
        private DelegateCommand _textChangedCommand;

        public string CardNumber { get => _cardNumber; set => SetProperty(ref _cardNumber, value); }

        /// <summary>
        /// The getter does not store the command it creates, so each read yields a new
        /// DelegateCommand checked against the current CardNumber.
        /// </summary>
        public DelegateCommand TextChangedCommand =>
            _textChangedCommand ?? new DelegateCommand(TextChangedExecute, CanExecuteMethod);

        private bool CanExecuteMethod()
        {
            // Null text gives a null length, which does not equal 8: "12345678" passes, while
            // "1234567", "123456789" and null do not.
            return CardNumber?.Length==8;
        }

        private void TextChangedExecute()
        {
            _eventAggregator.GetEvent<CardNumberEvent>().Publish(CardNumber);
        }

        #region Implementation of IViewModelBase

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager { get => _scopedRegionManager; set => SetProperty(ref _scopedRegionManager, value); }

        #endregion
    }
}
