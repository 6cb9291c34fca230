/*
 * Code-behind for the mandant selection view. A click on a tagged panel forwards the panel's Tag
 * to the view model, and the button hides the view by collapsing it.
 */
using System.Windows.Controls; 
using System.Windows.Input; 

using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace SellingCards.Views;

public partial class MandatView : UserControl, IMandatView
{
    public MandatView()
    {
        InitializeComponent();
    }

    private void stackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        var stackpanel = sender as StackPanel;
        if (stackpanel != null)
        {
            ((IMandatViewModel)ViewModel).SelectMandantExecute(stackpanel.Tag);
        }
    }
    /// <summary>
    /// Reads and writes DataContext; the getter casts to IMandatViewModel, so any other DataContext
    /// type throws InvalidCastException.
    /// </summary>
    public IViewModelFirst ViewModel { get => (IMandatViewModel ) DataContext; set => DataContext = value; }

    private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        
    }

    private void ButtonBase_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        Visibility = System.Windows.Visibility.Collapsed;
    }
}
