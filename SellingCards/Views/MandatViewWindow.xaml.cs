/*
 * Window that hosts the mandant choice; its button closes the window directly.
 */
using System.Windows;

namespace SellingCards.Views;

public partial class MandatViewWindow : Window
{
    public MandatViewWindow()
    {
        InitializeComponent();
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
