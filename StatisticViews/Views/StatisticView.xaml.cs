/*
 * Hosts the statistic screen. ViewModel reads and writes DataContext, so assigning a view model
 * makes it the XAML's binding source.
 */
using SystemCard.Base.Interfaces;
using System.Windows.Controls;

namespace StatisticViews.Views;

public partial class StatisticView : UserControl, IStatisticView
{
    public StatisticView()
    {
        InitializeComponent();
    }

    public SystemCard.Base.Regions.IViewModelFirst ViewModel { 
        // Throws if DataContext holds another type.
        get => (SystemCard.Base.Interfaces.IStatisticViewModel)DataContext; 
        set => DataContext=value; 
    }
}
