/*
 * Builds one selling button per metadata entry fetched for an acceptance number, and publishes a
 * SellMandantCardEvent with that entry's prices and limits when the button is released. The
 * constructor links the view to this view model. InitializeAsync then swaps in a new ItemsSource
 * and fills it as the fetch completes.
 */
using System.Collections.ObjectModel;
using Ardalis.SmartEnum;
using CommonControlLibrary;
using GolfServices.Services;
using Prism.Events;
using Prism.Navigation.Regions;
using SellingCards.Views;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;


namespace SellingCards.ViewModels
{
    public class SellingButtonRegionViewModel : ViewModelBase, ISellingButtonRegionViewModel, IViewModelFirst
    {
        private readonly IDataService _dataService;
        private readonly IWebApi _webApi;
        private readonly IEventAggregator _eventAggregator;
        private IRegionManager _scopedRegionManager;

        public IView View { get; set; }

        public IRegionManager ScopedRegionManager
        {
            get { return _scopedRegionManager; }
            set { SetProperty(ref _scopedRegionManager, value); }
        }

        public async Task InitializeAsync(string acceptance)
        {

            // Each call starts from an empty collection, which the view is told of.
            ItemsSource = [];
            // int.Parse throws on non-numeric or out-of-range text, so the collection then stays
            // empty.
            var metas = await _dataService.GetMeta(int.Parse(acceptance), false);
            foreach (var meta in metas)
            {

                var button = new ButtonSelling()
                {
                    Text1 = meta.meta1,
                    Text2 = meta.meta2,
                    Text3 = meta.meta3,
                    Margin = new System.Windows.Thickness(0, 8, 0, 0),
                    Tag = meta

                };
                // The handler captures this iteration's meta, since each foreach pass gets a fresh
                // variable, so every button publishes its own entry. PreviewMouseUp fires on
                // release of any mouse button.
                button.PreviewMouseUp += async (s, e) =>
                {
                    var tag = new MetaTag();
                    // The published Acceptance comes from the entry's member, not from the
                    // acceptance argument.
                    tag.Acceptance = meta.member;
                    tag.RoundPrice = meta.roundPrice;
                    tag.MaxRounds = meta.maxRounds;
                    tag.SellPrice = meta.sellPrice;
                    _eventAggregator.GetEvent<SellMandantCardEvent>().Publish(tag);
                };

                // Adding to the already-bound collection raises a change notification per button,
                // so the view grows as the loop runs.
                ItemsSource.Add(button);
            }
        }

        private ObservableCollection<ButtonSelling> _itemsSource;
        public ObservableCollection<ButtonSelling> ItemsSource
        {
            get { return _itemsSource; }
            set { SetProperty(ref _itemsSource, value); }
        }

        public SellingButtonRegionViewModel(
            ISellingButtonRegionView view,
            IDataService dataService,
            IWebApi webApi,
            IEventAggregator eventAggregator)
        {

            _dataService = dataService;
            _webApi = webApi;
            _eventAggregator = eventAggregator;
            View = view;
            // This back-reference lets the view reach this instance, for example to bind to
            // ItemsSource.
            View.ViewModel = this;
        }

    }
}
