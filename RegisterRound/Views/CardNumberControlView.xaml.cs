using RegisterRound.ViewModels;
using SystemCard.Base.Regions;
using System.Windows.Controls;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für CardNumberControlView.xaml
    /// </summary>
    public partial class CardNumberControlView : UserControl, ICardNumberControlView
    {

        public CardNumberControlView()
        {
            InitializeComponent();
            // Focus goes to Box once it is loaded so a card number can be typed or scanned without
            // clicking first.
            Loaded += (s, e) => Box.Focus();
        }

        /// <summary>
        /// Typing goes to the view model's TextChangedCommand, which passes on a complete number.
        /// </summary>
        private void Box_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (DataContext is not CardNumberControlViewModel viewModel)
                return;
            viewModel.CardNumber = Box.Text;
            var command = viewModel.TextChangedCommand;
            if (command.CanExecute(null))
                command.Execute(null);
        }

        #region Implementation of ICardNumberControlView

        /// <summary>
        /// The getter throws InvalidCastException if DataContext is not an
        /// ICardNumberControlViewModel.
        /// </summary>
        public IViewModelFirst ViewModel { get => (ICardNumberControlViewModel)DataContext; set => DataContext = value; }

        #endregion
    }
}
