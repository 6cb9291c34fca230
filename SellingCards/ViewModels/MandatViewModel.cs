/*
 * Backs the mandant selection screen. On construction it loads the club's mandates from the data
 * service and wraps each one in its own single-mandate view model for the list. A mandant can be
 * chosen in two ways: a tagged panel passes a numeric code to SelectMandantExecute, or a
 * MandateChanged event supplies an acceptance string that is mapped here. Both paths set the
 * shared navigation controller's Mandant and update Message. The panel path then publishes
 * CloseEvent so that a listener can dismiss the screen.
 */
using System.Collections.Generic; 
using System.Linq; 
using System.Windows.Input; 

using Prism.Commands; 
using Prism.Events; 
using Prism.Ioc; 
using Prism.Mvvm; 
using Prism.Navigation.Regions;

using SellingCards.Views;

using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using System;
using System.Runtime.CompilerServices;
using SystemCard.Base.Regions;

namespace SellingCards.ViewModels;

public class MandatViewModel : ViewModelBase, IMandatViewModel
{
    private readonly IRegionManager _parentRegionManager;
    private readonly INavigationController _navigationController;
    private readonly IDataService _dataService;
    private readonly IEventAggregator _eventAggregator;
    private IRegionManager _scopedRegionManager;
    private ICommand _selectMandantCommand;
    private string _message;
    private bool _is21379010;
    private bool _is23701002;
    private bool _is23701003;
    private List<ISingleMandatViewModel> _mandantList;

    public ICommand SelectMandantCommand =>
        _selectMandantCommand ??= new DelegateCommand<object>(SelectMandantExecute);

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    /// <summary>
    /// The argument goes through Convert.ToInt32, so a numeric string or a boxed number both work.
    /// A value that matches no case leaves Mandant and Message unchanged, but the dialog is still
    /// closed; for example, null converts to 0, and only CloseEvent is published.
    /// </summary>
    public void SelectMandantExecute(object mandantObj)
    {
        switch (Convert.ToInt32(mandantObj))
        {
            case 23701002:
                _navigationController.Mandant = MandantType.FenroLin;
                Message = "Mandant KüstenCard wurde gewählt";
                break;
            case 23701003:
                _navigationController.Mandant = MandantType.FenroLinFlexi;
                Message = "Mandant KüstenCard flexi wurde gewählt";
                break;
            case 21379010:
                _navigationController.Mandant = MandantType.PrinoLin;
                Message = "Mandant JaldaTec wurde gewählt";
                break;
        }

        CloseDialog();
    }

    private void CloseDialog()
    {
        _eventAggregator.GetEvent<CloseEvent>().Publish();
    }

    public MandatViewModel(IMandatView view, IRegionManager parentRegionManager, INavigationController navigationController,
        IDataService dataService, IEventAggregator eventAggregator)
    {
        _parentRegionManager = parentRegionManager;
        _navigationController = navigationController;
        _dataService = dataService;
        _eventAggregator = eventAggregator;
        // Setting View.ViewModel makes this the view's DataContext before MandantList is filled,
        // so the list reaches the UI through the change notification raised by its setter.
        View = view;
        View.ViewModel = this;
        
        var mandates = _dataService.GetMandates(_navigationController.ClubId);
        MandantList = new List<ISingleMandatViewModel>();
        foreach (var mandate in mandates)
        {
            // Resolved from the container once per mandate; the registration is transient, so
            // every list entry is a separate instance.
            var singleMandatViewModel = ContainerLocator.Container.Resolve<ISingleMandatViewModel>();
            singleMandatViewModel.Acceptance = mandate.Acceptance;
            singleMandatViewModel.Name = mandate.Name;
            singleMandatViewModel.Path = mandate.Title;
            MandantList.Add(singleMandatViewModel);
        }


        // An unknown acceptance string throws SwitchExpressionException inside the event handler;
        // by then Message is already set, but Mandant keeps its previous value.
        _eventAggregator.GetEvent<MandateChanged>().Subscribe(mandate =>
        {
            Message = mandate.Name + " gewählt";
            MandantType mandantType;
            switch (mandate.Acceptance)
            {
                case "23701002":
                    mandantType = MandantType.FenroLin;
                    break;
                case "23701003":
                    mandantType = MandantType.FenroLinFlexi;
                    break;
                case "21379010":
                    mandantType = MandantType.PrinoLin;
                    break;
                case "43636301":
                    mandantType = MandantType.GardeVex;
                    break;
                default: throw new SwitchExpressionException(mandate.Acceptance);
            }
            _navigationController.Mandant = mandantType;
        });
    }

    /// <summary>
    /// True when any entry of the controller's MandantenList has Item1 equal to the given
    /// acceptance code.
    /// </summary>
    private bool HasMandant(int acceptance)
    {
        return _navigationController.MandantenList.Any(item =>
        {
            if (item.Item1 == acceptance)
            {
                return true;
            }
            return false;
        });
    }

    public IView View { get; set; }

    public IRegionManager ScopedRegionManager
    {
        get => _scopedRegionManager;
        set => SetProperty(ref _scopedRegionManager, value);
    }
    
    public bool Is21379010
    {
        get => _is21379010;
        set => SetProperty(ref _is21379010, value);
    }
    
    public bool Is23701002
    {
        get => _is23701002;
        set => SetProperty(ref _is23701002, value);
    }
    
    public bool Is23701003
    {
        get => _is23701003;
        set => SetProperty(ref _is23701003, value);
    }
    
    public List<ISingleMandatViewModel> MandantList
    {
        get => _mandantList;
        set => SetProperty(ref _mandantList, value);
    }
}
