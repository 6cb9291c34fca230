/*
 * Loads the XAML for SingleMandantBookView, exposes its DataContext as the view model, and turns a
 * left mouse-up on a border into a call to SelectMandateExecute.
 */
using System.Windows.Controls;
using System.Windows.Input;
using RegisterRound.ViewModels;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für SingleMandantBookView.xaml
    /// </summary>
    public partial class SingleMandantBookView : UserControl, ISingleMandantBookView
    {
        public SingleMandantBookView()
        {
            InitializeComponent();
        }

        #region Implementation of ISingleMandantBookView

        public IViewModelFirst ViewModel { get => (ISingleMandantBookViewModel)DataContext; set => DataContext = value; }

        #endregion

        private void Border_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The pattern match means a missing or unrelated DataContext makes the click do
            // nothing.
            if (DataContext is ISingleMandantBookViewModel vm)
            {
                vm.SelectMandateExecute();
            }
        }
    }
}
