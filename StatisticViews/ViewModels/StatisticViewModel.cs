/*
 * Backs the statistic screen, which holds filter inputs (mandant selection, date range,
 * card-number range, club and SatzArt), queries IDataService on a BackgroundWorker, and publishes
 * the rows with their count and price total. The constructor fills the legend and MandantenSource
 * from the navigation controller and binds itself to the view as its DataContext.
 * ExecuteFilterExecute sets IsWorking and StatusMessage before the query starts, and the worker's
 * completion handler resets them. ExportExcel writes whatever FilterData holds at that moment, and
 * printing sends the whole view to a print dialog.
 */
using Ardalis.SmartEnum;
using ExcelExport;
using Prism.Commands;
using Prism.Navigation.Regions;
using StatisticViews.Helpers;
using StatisticViews.Views;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace StatisticViews.ViewModels;

/// <summary>
/// Pairs a short code with its description. FillLegend builds the three fixed entries shown as the
/// legend.
/// </summary>
public class Legend
{
    public string SA { set; get; }
    public string Description { set; get; }
}

public class StatisticViewModel : ViewModelBase, IStatisticViewModel, IViewModelFirst
{
    #region Fields

    private readonly IRegionManager _parentRegionManager;
    private readonly INavigationController _navigationController;
    private readonly IDataService _dataService;
    private IRegionManager _scopedRegionManager;
    private ICommand _resetCommand;

    private ICommand _executeFilterCommand;
    private ICommand _exportCommand;
    private ICommand _showHelpCommand;
    private ICommand _printCommand;
    private DateTime _dateStart = DateTime.Now.Date;
    private DateTime _dateEnd = DateTime.Now.Date;
 
    private bool _isWorking;
    private List<IData>? _filterData;
    private List<Legend> _legends;
    private decimal _summe;
    private int _anzahl;
    /// <summary>
    /// Starts as a single space, which is trimmed before the query, so the default sends an empty
    /// string.
    /// </summary>
    private string _satzArt = " ";
    private int? _cardNumberStart;
    private int? _cardNumberEnd;
    private List<string> _mandantenSource;
    private object _selectedItem;
    private string _clubStart;
    private string? _statusMessage;

    #endregion Fields

    #region Constructors

    public StatisticViewModel(IStatisticView view,
        IRegionManager parentRegionManager,
        INavigationController navigationController,
        IDataService dataService)
    {
        _parentRegionManager = parentRegionManager;
        _navigationController = navigationController;
        _dataService = dataService;
        // "Alle" is the first entry of MandantenSource, and ExecuteFilterExecute maps it to
        // mandant 0.
        _selectedItem = "Alle";
        FillLegend();
        View = view;
        // The view's ViewModel setter assigns DataContext, so bindings resolve against this
        // instance from here on.
        View.ViewModel = this;
        InitializeMandanten();
    }

 
    private void InitializeMandanten()
    {
        // Each item is a tuple. Item1 is the id sent to the query, and Item2.Name is the text
        // shown and matched against SelectedItem.
        var items = _navigationController.MandantenList;
        MandantenSource = new List<string>() { "Alle" };
        foreach (var item in items)
        {
            MandantenSource.Add(item.Item2.Name);
        }
    }


    private void FillLegend()
    {
        Legends = new List<Legend>();
        var des = new Legend { Description = "Runden 18-Loch", SA = "3" };
        _legends.Add(des);
        des = new Legend { Description = "Runden 9-Loch", SA = "9" };
        _legends.Add(des);
        des = new Legend { Description = "Verkaufte Karten", SA = "V" };
        _legends.Add(des);
        // The club filter defaults to the navigation controller's club id, and ResetExecute
        // restores the same value.
        ClubStart = _navigationController.ClubId.ToString();

    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Restores the same defaults the constructor sets up. Results already loaded stay until the
    /// next filter run.
    /// </summary>
    private void ResetExecute()
    {
        SelectedItem = "Alle";
        DateStart = DateTime.Now.Date;
        DateEnd = DateTime.Now.Date;
        CardNumberStart = null;
        CardNumberEnd = null;
        ClubStart = _navigationController.ClubId.ToString();
        SatzArt = " ";
    }

    private void ExecuteFilterExecute()
    {
        StatusMessage = "Datenabruf läuft...";
        IsWorking = true;
        // Previous results are cleared first, so the view shows nothing while the query runs.
        FilterData = null;
        Summe = 0.00M;
        Anzahl = 0;
        int? club;
        // The result is 0 for "Alle" and the matching Item1 for a known name. It stays -1 if no
        // name matches, and the query still runs with -1.
        var auswahlMandant = -1;
        if (SelectedItem.ToString() != "Alle")
        {
            foreach (var item in _navigationController.MandantenList)
            {
                if (item.Item2.Name == SelectedItem.ToString())
                {
                    auswahlMandant = item.Item1;
                    break;
                }
            }
        }
        else
        {
            auswahlMandant = 0;
        }

         club = null;
        // A blank ClubStart means no club value is passed. Otherwise it must be an integer, or
        // the run ends here with a message.
        if (!string.IsNullOrWhiteSpace(ClubStart))
        {
            if (!int.TryParse(ClubStart, out var clubValue))
            {
                StatusMessage = "Ungültige Club-Nr.";
                IsWorking = false;
                return;
            }
            club=clubValue;
        }


        using var workerData = new BackgroundWorker();
        // DoWork runs on a thread-pool thread and reads the bound properties when it executes. The
        // same club value fills two arguments of GetListData.
        workerData.DoWork += (sender, e) => { e.Result = _dataService.GetListData(SatzArt.Trim(), auswahlMandant, CardNumberStart,
                                  CardNumberEnd, DateStart, DateEnd, club, club); };
        workerData.WorkerSupportsCancellation = true;
        // When the worker is started from the UI thread, BackgroundWorker raises this event on
        // that thread, so bound properties are updated there.
        workerData.RunWorkerCompleted += (s, e) =>
        {
            // A null result, one of another type or a failed query falls through to zero count
            // and sum.
            FilterData = e.Error == null ? e.Result as List<IData> : null;

            if (FilterData != null)
            {
                // Price is summed and divided by 100. For example, prices 1250 and 800 sum to
                // 2050, which gives a Summe of 20.50.
                Summe = FilterData.Sum(em => em.Price) != null ? (decimal)FilterData.Sum(em => em.Price) / 100.00M : 0.00M;
                Anzahl = FilterData.Count();
            }
            else
            {
                Summe = 0.00M;
                Anzahl = 0;
            }
            // On failure the exception message replaces the status text.
            StatusMessage = e.Error == null ? "Vorgang beendet" : e.Error.Message;
                IsWorking = false;
        };
        workerData.RunWorkerAsync();


    }

    private void ExportExecute()
    {
        // The export runs synchronously on the calling thread, and the message box appears only
        // after it returns.
        IsWorking = true;
        string pathExcel = "C:\\";
        ExportExcel(pathExcel);
        IsWorking = false;
        MessageBox.Show("Export ist beendet!", "", MessageBoxButton.OK, MessageBoxImage.Information);

    }

    private void ShowHelpExecute()
    {

    }

    /// <summary>
    /// The view is cast to Visual and printed whole, but only when the user confirms the dialog.
    /// </summary>
    private void PrintExecute()
    {
        var printDialog = new System.Windows.Controls.PrintDialog();
        if (printDialog.ShowDialog() == true)
            printDialog.PrintVisual((System.Windows.Media.Visual)View, "Statistik");
    }


    public IView View { get; set; }


    public IRegionManager ScopedRegionManager
    {
        get => _scopedRegionManager;
        set => SetProperty(ref _scopedRegionManager, value);
    }


    /// <summary>
    /// Each command is created on first access and then cached in its field.
    /// </summary>
    public ICommand ResetCommand => _resetCommand ?? (_resetCommand = new DelegateCommand(ResetExecute));
    public ICommand ExecuteFilterCommand => _executeFilterCommand ?? (_executeFilterCommand = new DelegateCommand(ExecuteFilterExecute));
    public ICommand ExportCommand => _exportCommand ?? (_exportCommand = new DelegateCommand(ExportExecute));
    public ICommand ShowHelpCommand => _showHelpCommand ?? (_showHelpCommand = new DelegateCommand(ShowHelpExecute));
    public ICommand PrintCommand => _printCommand ?? (_printCommand = new DelegateCommand(PrintExecute));

    public string? StatusMessage
    {
        get => _statusMessage;
        set => SetProperty(ref _statusMessage, value);
    }
 
    public  List<string> MandantenSource
    {
        get => _mandantenSource;
        set => SetProperty(ref _mandantenSource, value);
    }
    /// <summary>
    /// Holds "Alle" or a name from MandantenSource. The filter compares it as a string.
    /// </summary>
    public object? SelectedItem
    {
        get => _selectedItem;
        set => SetProperty(ref _selectedItem, value);
    }

    /// <summary>Gets or sets Property <see cref="IsWorking" />.</summary>
    public bool IsWorking
    {
        get => _isWorking;
        set => SetProperty(ref _isWorking, value);
    }

    /// <summary>Gets or sets Property <see cref="Legends" />.</summary>
    public List<Legend> Legends
    {
        get => _legends;
        set => SetProperty(ref _legends, value);
    }
    public decimal Summe
    {
        get => _summe;
        set => SetProperty(ref _summe, value);
    }
    public int Anzahl
    {
        get => _anzahl;
        set => SetProperty(ref _anzahl, value);
    }
    public string SatzArt
    {
        get => _satzArt;
        set => SetProperty(ref _satzArt, value);
    }
    public int? CardNumberStart
    {
        get => _cardNumberStart;
        set => SetProperty(ref _cardNumberStart, value);
    }
    public int? CardNumberEnd
    {
        get => _cardNumberEnd;
        set => SetProperty(ref _cardNumberEnd, value);
    }

    public string ClubStart
    {
        get => _clubStart;
        set => SetProperty(ref _clubStart, value);
    }
    public DateTime DateStart
    {
        get => _dateStart;
        set => SetProperty(ref _dateStart, value);
    }
    public DateTime DateEnd
    {
        get => _dateEnd;
        set => SetProperty(ref _dateEnd, value);
    }

    /// <summary>
    /// Null before the first run, during a run, and after a failed or non-list result.
    /// </summary>
    public List<IData>? FilterData
    {
        get => _filterData;
        set => SetProperty(ref _filterData, value);
    }


    #endregion
    /// <summary> Handles exporting an Excel file.
    /// </summary>
    private void ExportExcel(string pathExcel)
    {

        var export = new Export();
        // Keys are property names of the exported rows, and values are the column headers. For
        // example, CardNumber becomes the column "Karte".
        var columnsToTake = new Dictionary<string, string>
                   {
                        {"CardNumber", "Karte" },
                        {"DataType","SA"},
                        {"LastName","Name"},
                        {"FirstName","Vorname"},
                        {"ClubID","DGV"},
                        {"AccessDate", "Datum"},
                        {"Price","Preis"}
                   };

        export.ExportGenericListToExcel(FilterData, ExportStyle.Default, columnsToTake);
    }
}
