/*
 * Loads the message control's XAML, keeps its view model as DataContext, and forwards a button
 * click to the view model's CloseRequest.
 */
using SystemCard.Base.Regions;
using System.Windows.Controls;
using RegisterRound.ViewModels;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für MessageControlView.xaml
    /// </summary>
    public partial class MessageControlView : UserControl, IMessageControlView
    {
        public MessageControlView()
        {
            InitializeComponent();
        }
        #region Implementation of IView

        public IViewModelFirst ViewModel { get => (IMessageControlViewModel)DataContext; set => DataContext = value; }

        #endregion

        private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // The as-cast targets the concrete MessageControlViewModel, so a null DataContext or
            // any other IMessageControlViewModel makes the click do nothing.
            var viewModel = DataContext as MessageControlViewModel;
            viewModel?.CloseRequest();
        }
    }
}
