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
            // Focus goes to Box at construction so a card number can be typed or scanned without
            // clicking first.
            Box.Focus();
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
