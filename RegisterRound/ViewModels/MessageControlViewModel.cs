/*
 * Shows a message dialog that can also list the records for one card, loaded in the background.
 * Setting Parameter with both Acceptance and CardNumber present copies them, shows the grid and
 * starts a load through ExecuteFilterExecute; if either is missing, the grid collapses and nothing
 * is loaded. The loaded list reaches the bound view through FilterData. CloseRequest leaves
 * closing the dialog to whichever subscriber handles the published event.
 */
using Prism.Events;
using Prism.Navigation.Regions;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using RegisterRound.Views;
using SystemCard.Base.Regions;
using System;
using System.Windows;
using System.Collections.Generic;
using System.ComponentModel;


namespace RegisterRound.ViewModels;

public class MessageControlViewModel: ViewModelBase, IMessageControlViewModel
{
    private readonly IEventAggregator _eventAggregator;

    private readonly IDataService _dataService;

    public MessageControlViewModel(IMessageControlView view, IEventAggregator eventAggregator, IDataService dataService)
    {
        _eventAggregator = eventAggregator;
        _dataService = dataService;
        View = view;
        // Hands the view this instance as its view model, so the view is bound as soon as
        // construction ends.
        View.ViewModel = this;
    }


    public IView View { get; set; }
    /// <summary>
    /// The region manager managing the local region.
    /// </summary>
    private IRegionManager? _scopedRegionManager;
    public IRegionManager? ScopedRegionManager
    {
        get => _scopedRegionManager;
        set => SetProperty(ref _scopedRegionManager, value);
    }

    private DialogMessageParameter? _parameter;

    public DialogMessageParameter? Parameter
    {
        get => _parameter;
        set
        {
            SetProperty(ref _parameter, value);
            // Parameter must not be set to null, because the new value is dereferenced here right
            // after it is stored.
            if (_parameter!.Acceptance.HasValue && _parameter.CardNumber.HasValue)
            {
                GridVisibility = Visibility.Visible;

                // These are copied before the load starts because ExecuteFilterExecute reads its
                // query values from these properties, not from the parameter.
                Acceptance = _parameter.Acceptance.Value;
                CardNumber = _parameter.CardNumber.Value;

                ExecuteFilterExecute();

            }


            else
            {
                GridVisibility = Visibility.Collapsed;
            }

        }
    }
    


    /// <summary>
    /// Starts at the enum default, Visible, since nothing in this class assigns it.
    /// </summary>
    private Visibility _okButtonVisibility;
    public Visibility OkButtonVisibility
    {
        get => this._okButtonVisibility;
        set => SetProperty(ref _okButtonVisibility, value);
    }
    private Visibility _gridVisibility;
    public Visibility GridVisibility
    {
        get => this._gridVisibility;
        set => SetProperty(ref _gridVisibility, value);
    }


    /// <summary>
    /// Plain auto-properties that raise no change notification; they only feed the next load.
    /// </summary>
    public int Acceptance { get; set; }
    public int CardNumber { get; set; }

    public void ExecuteFilterExecute()
    {
        
            // Cleared first so the grid shows no records from an earlier card while the new load
            // runs.
            FilterData = null;
            // Values are captured now so the completion check can compare them with the current
            // ones. For example, a load for card 5 that finishes after CardNumber became 7 fails
            // the check and is dropped.
            int auswahlMandant = this.Acceptance;
            int cardNumber = this.CardNumber;

            using (BackgroundWorker backgroundWorker = new BackgroundWorker())
            {

                backgroundWorker.DoWork += (sender, e) =>
                {


                    // The card number fills two argument positions and the dates are fixed, so
                    // only Acceptance and CardNumber change the query.
                    e.Result = this._dataService.GetListData(filterName: null, auswahlMandant, cardNumber, cardNumber
                        , new DateTime(1900, 1, 1), new DateTime(2099, 12, 31));
                };

                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.RunWorkerCompleted += (s, e) =>
                {
                    // When started from the UI thread this handler runs on that thread, so bound
                    // properties may be set here. A result of any other type, or a failed load,
                    // leaves FilterData null. A load that a later one for another card has
                    // overtaken leaves that one's records.
                    if (auswahlMandant == this.Acceptance && cardNumber == this.CardNumber)
                        FilterData = e.Error == null ? e.Result as List<IData> : null;
                };

                // Returns at once, and FilterData stays null until the completion handler runs.
                backgroundWorker.RunWorkerAsync();
            }
        
    }

    private List<IData>? _filterData;
    public List<IData>? FilterData
    {
        get => _filterData;
        set => SetProperty(ref _filterData, value);
    }



    public void CloseRequest()
    {
        // The event carries no payload, so the subscriber decides which dialog to close.
        _eventAggregator.GetEvent<CloseMessageControlEvent>().Publish();
    }
}
