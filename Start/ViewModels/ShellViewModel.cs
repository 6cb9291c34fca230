/*
 * Holds the main window's bindable state and switches the screens of the main content region.
 * Navigation comes either from NavigateCommand with a NavigationViews value or from events
 * published elsewhere, and those events are handled on the UI thread. Each switch resolves a view
 * model from the container and deactivates whatever is active in the main region. It then adds the
 * new view with its own scoped region manager and passes that manager to the view model.
 */
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using Start.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;

namespace Start.ViewModels
{
    /// <summary>
    /// The main window's state and its navigation between the screens of the main region.
    /// </summary>
    public class ShellViewModel : BindableBase, IShellViewModel
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        private string _cardReader;
        private string _mandantLabel;
        private bool _isRegisterChecked;
        private ICommand _navigateCommand;

        public ShellViewModel(IContainerProvider containerProvider, IRegionManager regionManager, IEventAggregator eventAggregator, INavigationController navigationController)
        {
            _containerProvider = containerProvider;
            _regionManager = regionManager;
            // Starts with the name of the mandant App picked at startup; SetMandantLabelEvent
            // replaces it later.
            _mandantLabel = navigationController.Mandant.Name;
            // UIThread delivery runs these handlers on the UI thread even when a publisher is on
            // another thread, which bound properties, regions and MessageBox need.
            eventAggregator.GetEvent<SetMandantLabelEvent>().Subscribe(ShowMandantLabel, ThreadOption.UIThread);
            eventAggregator.GetEvent<GotoRegisterRoundEvent>().Subscribe(GotoRegister, ThreadOption.UIThread);
            eventAggregator.GetEvent<SellingViewResetEvent>().Subscribe(ResetSelling, ThreadOption.UIThread);
            eventAggregator.GetEvent<EnterNewCardEvent>().Subscribe(ShowInMessageBox, ThreadOption.UIThread);
        }

        public IView View { get; set; }

        public string CardReader { get => _cardReader; set => SetProperty(ref _cardReader, value); }

        public string MandantLabel { get => _mandantLabel; set => SetProperty(ref _mandantLabel, value); }

        public bool IsRegisterChecked { get => _isRegisterChecked; set => SetProperty(ref _isRegisterChecked, value); }

        /// <summary>
        /// The command is created on first read. Its parameter must be a boxed NavigationViews
        /// value, or the unboxing cast throws.
        /// </summary>
        public ICommand NavigateCommand => _navigateCommand ??= new DelegateCommand<object>(view => Navigate((NavigationViews)view));

        private void ShowMandantLabel(string label) => MandantLabel = label;

        private void ShowInMessageBox(DialogMessageParameter parameter)
        {
            // Only messages flagged ShowInMessageBox appear here; the shell ignores all others.
            if (parameter.ShowInMessageBox)
                MessageBox.Show(parameter.Message, "", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void GotoRegister() => Navigate(NavigationViews.Register);

        private void ResetSelling() => Navigate(NavigationViews.Selling);

        /// <summary>
        /// Shows a fresh screen in the main region; the screens without a view stay where they are.
        /// </summary>
        private void Navigate(NavigationViews view)
        {
            // Values without a case fall through, and nothing happens.
            switch (view)
            {
                case NavigationViews.Register:
                    Show<IRegisterViewModel>((viewModel, scope) => viewModel.ScopedRegionManager = scope);
                    // Keeps the register toggle in step when navigation comes from an event
                    // instead of a click; no other case here clears it.
                    IsRegisterChecked = true;
                    break;
                case NavigationViews.Selling:
                    Show<ISellingViewModel>((viewModel, scope) => viewModel.ScopedRegionManager = scope);
                    break;
                case NavigationViews.Mandanten:
                    Show<IMandatViewModel>((viewModel, scope) => viewModel.ScopedRegionManager = scope);
                    break;
                case NavigationViews.Statistic:
                    Show<IStatisticViewModel>((viewModel, scope) => viewModel.ScopedRegionManager = scope);
                    break;
                case NavigationViews.Beenden:
                    // Ends the whole application, not just the current screen.
                    Application.Current.Shutdown();
                    break;
            }
        }

        private void Show<T>(Action<T, IRegionManager> setScopedRegionManager) where T : IViewModelFirst
        {
            // The view model brings its own View, which is the object added to the region.
            var viewModel = _containerProvider.Resolve<T>();
            var region = _regionManager.Regions[KnownRegionNames.MainContentRegion];
            // Old screens are deactivated but not removed, so the new view is the only active one.
            ViewsHelper.DeactivateActiveViews(region);
            // Passing true creates a scoped region manager for the view, so regions inside the new
            // screen get their own names and do not clash with regions of earlier screens.
            var scopedRegionManager = region.Add(viewModel.View, null, true);
            region.Activate(viewModel.View);
            // The scoped manager goes through the caller's lambda because IViewModelFirst has no
            // ScopedRegionManager member; it is set only after the view is active.
            setScopedRegionManager(viewModel, scopedRegionManager);
        }
    }
}
