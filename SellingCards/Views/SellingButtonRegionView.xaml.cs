/*
 * View of the selling button region; its ViewModel property is simply its DataContext, read back
 * as ISellingButtonRegionViewModel.
 */
using SystemCard.Base.Interfaces; 
using SystemCard.Base.Regions; 
using System.Windows.Controls; 

namespace SellingCards.Views;

public partial class SellingButtonRegionView : UserControl, ISellingButtonRegionView
{
    public SellingButtonRegionView()
    {
        InitializeComponent();
    }
    public IViewModelFirst ViewModel { get => (ISellingButtonRegionViewModel ) DataContext; set => DataContext = value; }
}
