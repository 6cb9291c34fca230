/*
 * Shows the register screen and recolors parts of it on events: ChangeColorEvent paints the BdName
 * and BdFirstName borders, ChangeColorBarcodeEvent paints TxtEan, and Brushes.Transparent restores
 * the originals. Text changes toggle the view model's BookingEnabled, and the read card button
 * publishes CardInsertedEvent. Only the constructor taking an IEventAggregator records the
 * originals and subscribes.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Events;
using Prism.Ioc;
using RegisterRound.ViewModels;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using TextBox = System.Windows.Controls.TextBox;
using TextChangedEventArgs = System.Windows.Controls.TextChangedEventArgs;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für RegisterView.xaml
    /// </summary>
    public partial class RegisterView : UserControl, IRegisterView
    {
        private readonly IEventAggregator _eventAggregator;

        private Brush _backup;
        private Brush _backupBarcode;
        public RegisterView()
        {
            InitializeComponent();
        }

        public RegisterView(IEventAggregator eventAggregator)
        {
            this.InitializeComponent();
            // Backups are taken after InitializeComponent, because the named elements exist only
            // from then on.
            _backup = BdName.Background;
            _backupBarcode = TxtEan.Background;

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<ChangeColorEvent>().Subscribe(SetColor,ThreadOption.UIThread);
            _eventAggregator.GetEvent<ChangeColorBarcodeEvent>().Subscribe(SetBarcodeColor, ThreadOption.UIThread);
        }

        private void SetColor(SolidColorBrush brush)
        {
            // Brushes are compared by reference, so only the shared Brushes.Transparent instance
            // restores the original; a separately created transparent brush is applied like any
            // other color.
            if (brush != Brushes.Transparent)
            {
                BdName.Background = brush;
                BdFirstName.Background = brush;
            }
            else
            {
                BdName.Background = _backup;
               // Both borders go back to BdName's original background.
               BdFirstName.Background = _backup;

            }
        }

        private void SetBarcodeColor(SolidColorBrush brush)
        {
            if (brush != Brushes.Transparent)
            {
                TxtEan.Background = brush;
            }
            else
            {
                TxtEan.Background = _backupBarcode;

            }
        }

        #region Implementation of IView

        public IViewModelFirst ViewModel { get => (IRegisterViewModel)DataContext; set => DataContext = value; }

        #endregion

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        private void stackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void TextBoxBase_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = sender as TextBox;
          
            if (textBox!=null)
            {
                // Example: "   " disables booking; "A" enables it when _openDialog is false and
                // leaves it unchanged while a dialog is open.
                if (string.IsNullOrWhiteSpace(textBox.Text))
                {
                    if (DataContext is RegisterViewModel model)
                    {
                        model.BookingEnabled = false;
                    }

                }
                else
                {
                    if (DataContext is RegisterViewModel model)
                    {
                        if (!model._openDialog)
                        {
                            model.BookingEnabled = true;
                        }

                    }
                }
            }
        }

        private void TxtEan_OnGotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            TxtEan.Background = Brushes.LightYellow;
        }

        private void TxtEan_OnLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Losing focus returns TxtEan to its original background, dropping both the yellow
            // highlight and any color set through ChangeColorBarcodeEvent.
            TxtEan.Background = _backupBarcode;
        }

        private void BttnReadCard_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Resolving from ContainerLocator keeps the button working even when the parameterless
            // constructor left _eventAggregator null.
            var eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<CardInsertedEvent>().Publish();
        }
    }
}
