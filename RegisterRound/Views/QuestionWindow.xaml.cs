/*
 * Modal window that hands a choice back through DialogResult and Type: cancel gives false and
 * leaves Type unchanged, Btn18 sets Type to "3" and Btn9 sets "9", both giving true.
 */
using System.Windows;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für QuestionWindow.xaml
    /// </summary>
    public partial class QuestionWindow : Window
    {
        public string Type { get; set; }
        public QuestionWindow()
        {
            this.InitializeComponent();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult may only be set when the window was opened with ShowDialog, which
            // returns this value; WPF throws InvalidOperationException otherwise.
            DialogResult = false;
            this.Close();
        }

      

      
        private void Btn18_Click(object sender, RoutedEventArgs e)
        {
            Type = "3";
            DialogResult = true;
            this.Close();
        }

        private void Btn9_Click(object sender, RoutedEventArgs e)
        {
            Type = "9";
            DialogResult = true;
            this.Close();
        }
    }
}
