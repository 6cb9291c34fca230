/*
 * Code-behind for the dialog registered as EnterNewFlexi; it only loads its XAML.
 */
using System.Windows.Controls;
namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für EnterNewFlexiDialog.xaml
    /// </summary>
    public partial class EnterNewFlexiDialog : UserControl
    {
       
        public EnterNewFlexiDialog()
        {
            InitializeComponent();
        }

       
    }
}
