/*
 * Code-behind of the selling screen, which turns mouse, key and text events into calls on the
 * selling view model held in DataContext. When built through the container, it also listens for
 * ChangeSellingButtonEvent to refresh the mandant label. It publishes GotoRegisterRoundEvent when
 * an entered card turns out not to be bookable. On load it asks the view model to switch to the
 * current mandant, and a button opens the stored receipts in a modal window.
 */
using System.Windows.Controls; 
using System.Windows.Input;
using Prism.Events; 
using Prism.Ioc;
using SellingCards.ViewModels;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events; 
using SystemCard.Base.Interfaces; 
using SystemCard.Base.Regions;

namespace SellingCards.Views;

public partial class SellingView : UserControl, ISellingView
{
    private readonly IEventAggregator? _eventAggregator;

    public SellingView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The container uses this constructor; the subscription is delivered on the UI thread because
    /// the handler changes view model state that is bound to the view.
    /// </summary>
    public SellingView(IEventAggregator eventAggregator)
    {
        InitializeComponent();
        _eventAggregator = eventAggregator;
        _eventAggregator.GetEvent<ChangeSellingButtonEvent>().Subscribe(ChangeSellingButton, ThreadOption.UIThread);
    }

    /// <summary>
    /// Updates the mandant label of the view model
    /// </summary>
    /// <param name="acceptance"></param>
    private void ChangeSellingButton(string acceptance)
    {
       // Casts to the concrete SellingViewModel because SetMandantLabel is called on it directly;
       // the label is computed from the acceptance code and stored back.
       var selling =  (SellingViewModel)DataContext;
       selling.MandantLabel = selling.SetMandantLabel(acceptance);
    }
    public IViewModelFirst ViewModel { get => (ISellingViewModel ) DataContext; set => DataContext = value; }

    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
    }

    private void BtnSelling2_MouseDown(object sender, MouseButtonEventArgs e)
    {
        
    }

    private void BtnSellingMini(object sender, MouseButtonEventArgs e)
    {
        ISellingViewModel viewModel = (ISellingViewModel)ViewModel;
        viewModel.SellFenroLinMini();
    }

    private void BtnSellingMaxi(object sender, MouseButtonEventArgs e)
    {
        ISellingViewModel viewModel = (ISellingViewModel)ViewModel;
        viewModel.SellFenroLinMaxi();
    }

    private void UserControlPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // PreviewKeyDown tunnels down from this control, so Z opens help even while a child text
        // box has focus; the key is not marked handled, so the text box still receives it.
        if (e.Key == Key.Z)
        {
            SellingViewModel viewModel= DataContext as SellingViewModel;
            if (viewModel != null)
            {
                viewModel.ShowHelpCommand.Execute(null);
            }
        }
    }

    private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
    {
        ISellingViewModel viewModel = (ISellingViewModel)ViewModel;
        // Every text change starts a virtual card lookup with a null argument.
        viewModel.GetVirtualCard(null);
    }

    private void BtnSellingFlexi(object sender, MouseButtonEventArgs e)
    {
        ISellingViewModel viewModel = (ISellingViewModel)ViewModel;
        viewModel.SellFenroLinFlexi();
    }

    private void TextBox_TextChanged_2(object sender, TextChangedEventArgs e)
    {
        var tb = sender as TextBox;
        if (tb != null)
        {
            // Blank or whitespace input always disables booking.
            if (string.IsNullOrWhiteSpace(tb.Text))
            {
                 var viewmodel =   DataContext as SellingViewModel;
                 if (viewmodel != null)
                 {
                     viewmodel.EnabledBooking = false;
                 }
            }
            else
            {
                var viewmodel = DataContext as SellingViewModel;
                if (viewmodel != null)
                {
                    // Booking stays enabled unless the view model's Message is exactly the
                    // not-assigned-to-club text; in that case the register-round event is
                    // published.
                    viewmodel.EnabledBooking = viewmodel.Message != "Karte ist nicht Ihrem Club zugeordnet!";
                    if (!viewmodel.EnabledBooking)
                    {
                        _eventAggregator.GetEvent<GotoRegisterRoundEvent>().Publish();
                     } 
                }
            }
        }
    }

    private void BtnSellingHeide(object sender, MouseButtonEventArgs e)
    {
        ISellingViewModel viewModel = (ISellingViewModel)ViewModel;
        if (viewModel != null) viewModel.SellHeideGolfCard();
    }

    /// <summary>
    /// Opens the list of the stored receipts in a window of its own.
    /// </summary>
    private void BtnBelege_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // A modal 640 by 520 window centred on the window that hosts this view. Because the
        // receipts view model is registered as transient, it is resolved fresh from the container
        // each time.
        var window = new System.Windows.Window
        {
            Title = "Belege",
            Width = 640,
            Height = 520,
            Owner = System.Windows.Window.GetWindow(this),
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            Content = new ShowBelegeView { DataContext = ContainerLocator.Container.Resolve<ShowBelegeViewModel>() }
        };
        window.ShowDialog();
    }

    private void SellingView_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        var viewModel = DataContext as SellingViewModel;
        if (viewModel != null)
        {
            // The screen starts with the current mandant's label and product buttons.
            viewModel.SwitchMandant();
        }
    }
}
