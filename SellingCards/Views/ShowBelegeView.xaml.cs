/*
 * View listing the stored receipts, which SellingView shows inside a window of its own.
 */
using System.Windows.Controls;

namespace SellingCards.Views;

public partial class ShowBelegeView : UserControl
{
    public ShowBelegeView()
    {
        InitializeComponent();
    }
}
