/*
 * Loads the XAML for ManualBookView and exposes its DataContext as the ViewModel property; the
 * stack panel's mouse-up handler has an empty body.
 */
using System.Windows.Controls;
using System.Windows.Input;
using SystemCard.Base.Interfaces;

using SystemCard.Base.Regions;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für ManualBookView.xaml
    /// </summary>
    public partial class ManualBookView : UserControl, IManualBookView
    {
        #region Constructor

        public ManualBookView()
        {
            InitializeComponent();
        }

        #endregion

        #region Implementation of IManualBookView

        /// <summary>
        /// Setting stores the view model as DataContext so XAML bindings resolve against it;
        /// getting casts it back and yields null when none is set.
        /// </summary>
        public IViewModelFirst ViewModel { get => (IManualBookViewModel)DataContext; set => DataContext = value; }

        #endregion

        private void stackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

       
    }
}
