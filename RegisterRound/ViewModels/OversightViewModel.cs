/*
 * Loads the records for one Acceptance and CardNumber pair on a background worker and exposes them
 * through FilterData for binding. Callers set both properties and then call ExecuteFilterExecute.
 * The constructor binds the view to this instance and stores the injected services.
 */
using SystemCard.Base.Interfaces;
using RegisterRound.Views;
using SystemCard.Base.Regions;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RegisterRound.ViewModels;
public class OversightViewModel : ViewModelBase, IOversightViewModel
{
    private IRegionManager? _scopedRegionManager;
    /// <summary>
    /// The region manager managing the local region.
    /// </summary>
    public IRegionManager? ScopedRegionManager
    {
        get => _scopedRegionManager;
        set => SetProperty(ref _scopedRegionManager, value);
    }

    private readonly IRegionManager _parentRegionManager;
    private readonly INavigationController _navigationController;
    private readonly IDataService _dataService;

    public OversightViewModel(IOversightView view, IRegionManager parentRegionManager, INavigationController navigationController, IDataService dataService)
    {
        this.View = view;
        View.ViewModel = this;
        _parentRegionManager = parentRegionManager;
        _navigationController = navigationController;
        _dataService = dataService;
    }

    public IView View { get; set; }

    /// <summary>
    /// These raise no change notification and are read only when ExecuteFilterExecute starts, so
    /// set them before calling it.
    /// </summary>
    public int Acceptance { get; set; }
    public int CardNumber { get; set; }


    public void ExecuteFilterExecute()
    {
        
            // Clearing first means bindings show an empty list, not a stale one, until the new
            // result arrives.
            FilterData = null;
            // A snapshot of the query values; the completion handler compares it with the current
            // properties to drop results for a card no longer selected.
            int auswahlMandant = this.Acceptance;
            int cardNumber = this.CardNumber;

            using (BackgroundWorker backgroundWorker = new BackgroundWorker())
            {

                backgroundWorker.DoWork += (sender, e) =>
                {


                    // The card number fills two argument positions and the wide fixed dates span
                    // every date, so only the two captured values vary.
                    e.Result = this._dataService.GetListData(filterName: null, auswahlMandant, cardNumber, cardNumber
                        , new DateTime(1900, 1, 1), new DateTime(2099, 12, 31));
                };

                backgroundWorker.WorkerSupportsCancellation = true;
                backgroundWorker.RunWorkerCompleted += (s, e) =>
                {
                    // Non-list results and a failed load become null here. A load that a later one
                    // for another card has overtaken leaves that one's records.
                    if (auswahlMandant == this.Acceptance && cardNumber == this.CardNumber)
                        FilterData = e.Error == null ? e.Result as List<IData> : null;
                };

                // Starts the load and returns immediately, without waiting for the result.
                backgroundWorker.RunWorkerAsync();
            }

            
        }
    

    private List<IData>? _filterData;
    public List<IData>? FilterData
    {
        get => _filterData;
        set => SetProperty(ref _filterData, value);
    }
}
