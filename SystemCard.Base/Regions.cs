using Prism;
using Prism.Mvvm;
using Prism.Navigation.Regions;

namespace SystemCard.Base.Regions
{
    /// <summary>
    /// A view gets its view model through this property, which makes it the DataContext.
    /// </summary>
    public interface IView
    {
        IViewModelFirst ViewModel { set; }
    }

    /// <summary>
    /// A view model that creates and owns its view.
    /// </summary>
    public interface IViewModelFirst
    {
        IView View { get; set; }
    }

    /// <summary>
    /// IsActive follows the activation of the view in its region.
    /// </summary>
    public abstract class ViewModelBase : BindableBase, IActiveAware
    {
        private bool _isActive;
        private string _title;

        public bool IsActive
        {
            get => _isActive;
            set => SetProperty(ref _isActive, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
    }

    public static class KnownRegionNames
    {
        public const string MainContentRegion = "MainContentRegion";
        public const string MessageControlContentRegion = "MessageControlContentRegion";
        public const string CardNumberControlContentRegion = "CardNumberControlContentRegion";
        public const string SellingButtonContentRegion = "SellingButtonContentRegion";
    }
}

namespace SystemCard.Base.Helpers
{
    public static class ViewsHelper
    {
        /// <summary>
        /// Deactivates every active view of the region.
        /// </summary>
        public static void DeactivateActiveViews(IRegion region)
        {
            foreach (var view in region.ActiveViews.ToList())
                region.Deactivate(view);
        }
    }
}
