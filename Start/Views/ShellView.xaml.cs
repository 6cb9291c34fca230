/*
 * Hosts the main window and sets up a card reader when the window loads. For ClubId values 43001
 * through 43019 it probes serial ports through WMI and keeps the first reader that initialises.
 * For other ClubIds it scans Plug and Play devices for a reader name to show. It then places the
 * register view into the main content region and starts presence polling. Construction starts
 * updater.exe on a background thread and subscribes to GotoEvent, so focus moves to the selling
 * control on the UI thread. Reader names are written to the DataContext, so it must hold a
 * ShellViewModel by the time the window loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation.Regions;
using Start.ViewModels;
using SystemCard.Base;
using SystemCard.Base.Events;
using SystemCard.Base.Helpers;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using Terminal.Services;

namespace Start.Views
{
    public partial class ShellView : Window, IShellView
    {
        #region UnityContainer
        /// <summary>
        /// Builds a new Unity-based Prism container extension on each call.
        /// </summary>
        IContainerExtension CreateContainerExtension()
        {
            return new Prism.Container.Unity.UnityContainerExtension();
        }
        #endregion

        #region constructor
        private readonly IContainerProvider _containerProvider;
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;

        private readonly string updaterModulePath;
        /// <summary>
        /// Set after the first load in the ClubId range, so a repeated Loaded event does not probe
        /// the serial ports again.
        /// </summary>
        private bool _initializedReader = false;
        
        public ShellView(IContainerProvider containerProvider, IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _containerProvider = containerProvider;
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            InitializeComponent();

            this.updaterModulePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updater.exe");
            // The updater check and start run on their own thread, so the file test and process
            // launch do not delay window construction.
            var checkThread = new System.Threading.Thread(StartSilent);
            checkThread.Start();
            // ThreadOption.UIThread is needed because Focus must run on the dispatcher thread,
            // whichever thread publishes GotoEvent.
            _eventAggregator.GetEvent<GotoEvent>().Subscribe(() =>
            {
                rdSelling.Focus();
            }, ThreadOption.UIThread);
        }

        /// <summary>
        /// Runs updater.exe beside the program without a window when it exists; does nothing otherwise.
        /// </summary>
        private void StartSilent()
        {
            if (!System.IO.File.Exists(updaterModulePath))
                return;
            Process.Start(new ProcessStartInfo(updaterModulePath) { UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden });
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void SystemCardImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute true lets the shell open the address with its default handler;
            // without it, Process.Start would try to run the address as an executable.
            var startInfo = new ProcessStartInfo { FileName = "http://www.product-site.example", UseShellExecute = true };
            Process.Start(startInfo);
        }

        private void SystemCardImage_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void SystemCardImage_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void GripMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the state check.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        /// <summary>
        /// Probes serial ports for a matching reader and stores the first one that initialises in
        /// the navigation controller and in the settings. If none is stored, it falls back to
        /// another reader depending on ClubId.
        /// </summary>
        private async Task InitializeReaderMifare()
        {
            var navigationController = ContainerLocator.Container.Resolve<INavigationController>();
            var ports = SerialPort.GetPortNames();
            var ListeCOMDevices = new List<string>();
            // wird für USB to SERIAL CONV benötigt
            ContainerLocator.Current.Register<ITerminalReader, SiliconService>();
            // The registration above comes before this resolve, so the resolved ITerminalReader is
            // the newly registered service.
            var terminalReader = ContainerLocator.Container.Resolve<ITerminalReader>();

            using (var searcher =
                new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE Caption like '%(COM%'"))
            {
                // Each WMI caption holds its port in parentheses, so a substring match pairs it
                // with a name from GetPortNames. For example, COM3 with caption "X (COM3)" gives
                // "COM3 - X (COM3)". If no caption matches, FirstOrDefault yields null and the
                // entry becomes "COM3 - ", which fails the filter below.
                var portnames = searcher.Get().Cast<ManagementBaseObject>().ToList()
                    .Select(p => p["Caption"].ToString());
                var portList = ports.Select(n => n + " - " + portnames.FirstOrDefault(s => s.Contains(n))).ToList();
                foreach (var port in portList)
                {
                    // Cutting at " - " recovers the bare port name, so "COM3 - X (COM3)" becomes
                    // "COM3".
                    if (port.Contains("Silicon") && port.Contains("CP210x")) ListeCOMDevices.Add(port.Substring(0, port.IndexOf(" - ")));
                }
            }

            var isSiliconConnected = false;

            var dataService = ContainerLocator.Container.Resolve<IDataService>();

            foreach (var cport in ListeCOMDevices)
            {
                // Ports whose reader fails to initialise at the controller's baud rate are
                // skipped, and the break below stops after the first success, so at most one port
                // is used.
                if (!terminalReader.InitializeReader(cport, navigationController.Baudrate)) continue;
                navigationController.Port = cport;
                // Settings are saved, the flag is set and the terminal service is assigned only
                // when both a data service and a ShellViewModel are present. Otherwise
                // isSiliconConnected stays false and the fallback below runs even though a port
                // was initialised.
                if (dataService != null)
                {
                    if (DataContext is ShellViewModel model)
                    {
                        model.CardReader = $"Silicon CP210x {cport}";
                        await dataService.SaveSetting("Leser", navigationController.Kasse, model.CardReader);

                        await dataService.SaveSetting("Baudrate", navigationController.Kasse,
                            navigationController.Baudrate);
                        isSiliconConnected = true;
                        await dataService.SaveSetting("COM-Port", navigationController.Kasse, cport);

                        navigationController.TerminalService = terminalReader;
                        // Appends the port, for example " (COM3)", to the terminal name shown to
                        // the user.
                        navigationController.TerminalService.CurrentTerminal += $" ({cport})";
                    }
                }

                break;
            }

            if (isSiliconConnected) return;

            if (navigationController.ClubId > 43000 && navigationController.ClubId < 43020)
            {
                // Re-registering ITerminalReader makes later resolves return this other service.
                // Here the reader name is set on the view model but not saved to settings.
                ContainerLocator.Current.Register<ITerminalReader, CherryMifareTerminalService>();

                terminalReader = ContainerLocator.Container.Resolve<ITerminalReader>();

                terminalReader.CurrentTerminal = "Cherry Smartcard Terminal TC 13xx-CL 0";
                if (DataContext is ShellViewModel shellViewModel)
                {
                    shellViewModel.CardReader = $"Cherry TC 13xx-CL 0";
                }
            }
            else
            {
                var readers = navigationController.SmartCardManager.GetListReaders();

                if (DataContext is ShellViewModel sModel)
                {
                    // Logs that no serial reader was found, then records a default reader name
                    // under the reader setting key.
                    await dataService.SaveProtocol("[ShellView]InitializeReaderMifare", "kein Silicon Leser gefunden");
                    sModel.CardReader = "ACS ACR122 0";
                    await dataService.SaveSetting("Leser", navigationController.Kasse, sModel.CardReader);
                }
            }
        }

        #endregion

        #region ViewModel
        public IViewModelFirst ViewModel
        {
            get
            {
                // The cast throws if the DataContext holds an object that is not an
                // IShellViewModel.
                return (IShellViewModel)DataContext;
            }
            set
            {
                DataContext = value;
            }
        }
        #endregion

        /// <summary>
        /// async void because it is an event handler. The order is reader setup, then controller
        /// setup, then the register view, then polling.
        /// </summary>
        private async void ShellView_OnLoaded(object sender, RoutedEventArgs e)
        {
            var controller = _containerProvider.Resolve<INavigationController>();
            var clubId = controller.ClubId;
            // Relational pattern that is true for 43001 through 43019; 43000 and 43020 themselves
            // are excluded.
            var isMandant = clubId is > 43000 and < 43020; //Mandanten
            if (isMandant)
            {
                if (!_initializedReader)
                {
                    await InitializeReaderMifare();
                }

                // Set after the await, so the flag blocks later loads only once probing has
                // finished.
                _initializedReader = true;
            }
            else
            {
                // Treiber aktiviert
                if (DataContext is ShellViewModel model)
                {
                    using var searcher = new ManagementObjectSearcher();
                    searcher.Scope = new ManagementScope(@"root\CIMV2");
                    searcher.Query = new ObjectQuery("SELECT * FROM Win32_PnPEntity");
                    // Cleared first so the whitespace check below can tell whether any device
                    // matched. With several matches, the last one enumerated wins.
                    model.CardReader = string.Empty;
                    using var devices = searcher.Get();
                    foreach (var queryObj in devices)
                    {
                        // Devices whose DeviceID contains this marker, compared ignoring case, are
                        // candidates. Those whose name reports an unknown smart card are skipped.
                        if (queryObj["DeviceID"].ToString().Contains("XX44", StringComparison.CurrentCultureIgnoreCase))
                        {
                            Console.WriteLine("-----------------------------------");
                            if (!queryObj["Name"].ToString().Contains("unbekannte Smartcard", StringComparison.CurrentCultureIgnoreCase))
                            {
                                model.CardReader = queryObj["Name"].ToString();
                                Console.WriteLine("SmartCard Reader DeviceID : {0}",
                                    queryObj["DeviceID"]);
                                Console.WriteLine("SmartCard Reader Description: {0}",
                                    queryObj["Description"]);
                                
                            }
                        }
                    }
                    if (String.IsNullOrWhiteSpace(model.CardReader))
                    {
                        model.CardReader = "bitte Treiber prüfen";
                    }
                }                
            }

            controller.ConfigurationRoot = App.Configuration;
            controller.MainThread = Dispatcher.Thread;

            var registerViewModel = _containerProvider.Resolve<IRegisterViewModel>();
            var region = _regionManager.Regions[KnownRegionNames.MainContentRegion];
            // Active views are deactivated first so only the register view shows in the main
            // region.
            ViewsHelper.DeactivateActiveViews(region);
            // Passing true gives the register view its own scoped region manager, which is handed
            // to its view model so its nested regions stay separate from the shell's.
            var scopedRegionManager = region.Add(registerViewModel.View, null, true);            
            region.Activate(registerViewModel.View);
            registerViewModel.ScopedRegionManager = scopedRegionManager;
            ((IShellViewModel)ViewModel).IsRegisterChecked = true;

            // Registrierung 
            controller.StartAction = "RegisterViewModel";
            // The register screen is in place, so a card already on the reader reaches it.
            controller.SmartCardManager.StartPresencePoll(_eventAggregator);
        }
    }
}
