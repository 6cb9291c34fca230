/*
 * Contracts for the register module's message control, card-number control and oversight view;
 * each view model holds its view, and the ones placed in scoped regions also carry the region
 * manager for their own inner regions.
 */
using System.Windows;
using Prism.Navigation.Regions;
using SystemCard.Base.Events;
using SystemCard.Base.Regions;

namespace RegisterRound.ViewModels
{
    public interface IMessageControlViewModel : IViewModelFirst
    {
        DialogMessageParameter Parameter { get; set; }
        Visibility OkButtonVisibility { get; set; }
        IRegionManager ScopedRegionManager { get; set; }
    }

    public interface ICardNumberControlViewModel : IViewModelFirst
    {
        /// <summary>
        /// Read-only through this interface, so callers can read the entered number but cannot set
        /// it.
        /// </summary>
        string CardNumber { get; }
        IRegionManager ScopedRegionManager { get; set; }
    }
}

namespace RegisterRound.Views
{
    public interface IMessageControlView : IView
    {
    }

    public interface ICardNumberControlView : IView
    {
    }

    public interface IOversightView : IView
    {
    }
}
