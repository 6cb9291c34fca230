/*
 * View for the message dialog that the module registers by name.
 */
using System.Windows.Controls;

namespace SellingCards.Views;

public partial class MessageDialog : UserControl
{
    public MessageDialog()
    {
        InitializeComponent();
    }
}
