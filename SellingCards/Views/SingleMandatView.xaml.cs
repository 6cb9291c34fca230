/*
 * View of one mandate in the selection list. A click on its border asks its own view model to
 * select that mandate, and does nothing when the DataContext is of another type.
 */
using System.Windows.Controls; 
using System.Windows.Input; 

using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace SellingCards.Views;

public partial class SingleMandatView : UserControl, ISingleMandatView
{
    public SingleMandatView()
    {
        InitializeComponent();
    }

    private void Border_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var mandantViewModel = this.DataContext as ISingleMandatViewModel;
        if (mandantViewModel != null)
        {
            mandantViewModel.SelectMandateExecute();
        }
    }
    public IViewModelFirst ViewModel { get => (ISingleMandatViewModel ) DataContext; set => DataContext = value; }
}
