/*
 * Loads the XAML for OversightView and takes its view model as DataContext.
 */
using System.Windows.Controls;
using SystemCard.Base.Regions;
namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für OversightView.xaml
    /// </summary>
    public partial class OversightView : UserControl, IOversightView
    {
        public OversightView()
        {
            InitializeComponent();
        }

        #region Implementation of IView

        /// <summary>
        /// Set-only, so the view model can be assigned but not read back through this member.
        /// </summary>
        public IViewModelFirst ViewModel { set => DataContext = value; }

        #endregion
    }
}
