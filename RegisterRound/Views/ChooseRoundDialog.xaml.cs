/*
 * Code-behind for the dialog registered as ChooseRound: it loads the XAML and declares a Type
 * string and click handlers for the cancel, 18 and 9 buttons, all with empty bodies, and nothing
 * here sets Type.
 */
using System.Windows;
using System.Windows.Controls;
using SystemCard.Base.Models;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für ChooseRoundDialog.xaml
    /// </summary>
    public partial class ChooseRoundDialog : UserControl
    {
        public string Type { get; set; }
        public ChooseRoundDialog()
        {
            this.InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
        }

      

      
        private void Btn18_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Btn9_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
