/*
 * Binds itself to a RegisterView supplied by the container and keeps a navigation controller;
 * otherwise it carries only the View and ScopedRegionManager members its base interface requires.
 */
using RegisterRound.Views;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using Prism.Navigation.Regions;

namespace RegisterRound.ViewModels
{
    public class ChangeFenroLinViewModel : ViewModelBase, IChangeFenroLinViewModel
    {
        private readonly INavigationController _navigationController;
        private IRegionManager _scopedRegionManager;

        public ChangeFenroLinViewModel(IRegisterView view, INavigationController navigationController)
        {
            View = view;
            // Setting ViewModel on the view stores this object as that view's DataContext.
            View.ViewModel = this;
            _navigationController = navigationController;
        }

      
        #region Implementation of IViewModelBase

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager { get => _scopedRegionManager; set => SetProperty(ref _scopedRegionManager, value); }
        #endregion

    }
}
