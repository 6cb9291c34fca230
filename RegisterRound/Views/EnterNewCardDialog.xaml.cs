/*
 * Loads the dialog registered as EnterNewCard and, each time the control is unloaded, publishes
 * ResetOpenDialogCounterEvent with no payload.
 */
using System.Windows;
using RegisterRound.Events;
using Prism.Events;
using Prism.Ioc;
using System.Windows.Controls;

namespace RegisterRound.Views
{
    /// <summary>
    /// Interaktionslogik für EnterNewCardDialog.xaml
    /// </summary>
    public partial class EnterNewCardDialog : UserControl
    {
        public EnterNewCardDialog()
        {
            InitializeComponent();
        }
 

        private void EnterNewCardDialog_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The control has only a parameterless constructor, so the aggregator is taken from
            // the global ContainerLocator at unload time.
            var eventAggregator = ContainerLocator.Current.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<ResetOpenDialogCounterEvent>().Publish();
        }
    }
}
