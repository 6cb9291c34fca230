/*
 * Code-behind for the group booking view, which keeps its view model in DataContext.
 */
using System.Windows.Controls;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für GroupBookingView.xaml
    /// </summary>
    public partial class GroupBookingView : UserControl, IGroupBookingView
    {
        public GroupBookingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The getter casts DataContext, so a DataContext of any other type throws
        /// InvalidCastException, while a null DataContext returns null.
        /// </summary>
        public IViewModelFirst ViewModel { get => (IGroupBookingViewModel)DataContext; set => DataContext = value; }
    }
}
