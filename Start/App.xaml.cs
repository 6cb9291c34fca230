/*
 * Assembles the application by hand at startup. It reads appsettings.json, sets up a Unity
 * container with one event aggregator and one region manager, and fills the shared
 * NavigationController from configuration and from the mandates in the data file. It then lets
 * every module register its types before any module is initialized. Last, it resolves the shell,
 * links it to its view model and region manager, and shows it.
 */
using System.Windows;
using GolfServices.Services;
using Microsoft.Extensions.Configuration;
using PdfSharp.Fonts;
using Prism.Container.Unity;
using Prism.Dialogs;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation.Regions;
using RegisterRound;
using SellingCards;
using StatisticViews;
using Start.ViewModels;
using Start.Views;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Interfaces;
using Terminal;

namespace Start
{
    /// <summary>
    /// Reads appsettings.json, fills the container, runs the modules and shows the shell.
    /// </summary>
    public partial class App : Application
    {
        public static IConfigurationRoot Configuration { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // AddJsonFile is not optional here, so Build throws if appsettings.json is missing
            // from the program folder; the current directory plays no part.
            Configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            // Lets PDFsharp take fonts from the installed Windows fonts.
            GlobalFontSettings.UseWindowsFontsUnderWindows = true;

            var container = new UnityContainerExtension();
            // Makes this container the global one, so code using ContainerLocator resolves from
            // the same registrations.
            ContainerLocator.SetContainerExtension(container);
            var eventAggregator = new EventAggregator();
            var regionManager = new RegionManager();
            // Registered as instances so every consumer shares these objects; the shell gets this
            // same region manager at the end.
            container.RegisterInstance<IEventAggregator>(eventAggregator);
            container.RegisterInstance<IRegionManager>(regionManager);
            container.RegisterSingleton<IDialogService, DialogService>();

            // TerminalModule reads the club id while it registers, so the controller comes first.
            var navigationController = new NavigationController
            {
                ClubId = int.Parse(Configuration["ClubId"]),
                Kasse = int.Parse(Configuration["Kasse"]),
                Baudrate = int.Parse(Configuration["Baudrate"]),
                Is9RoundsAllowed = bool.Parse(Configuration["NineHoleRounds"]),
                ConfigurationRoot = Configuration
            };
            // Path.Combine puts DataFile under the program folder, but a rooted DataFile value
            // replaces the base directory entirely.
            var dataService = new DataService(System.IO.Path.Combine(AppContext.BaseDirectory, Configuration["DataFile"]), navigationController);
            foreach (var mandate in dataService.GetMandates(navigationController.ClubId))
                navigationController.MandantenList.Add((int.Parse(mandate.Acceptance), mandate));
            // Takes the first listed acceptance that MandantType knows; for the list 99, 21379010
            // the mandant becomes HeideCard. With no match, Mandant keeps its default FenroLin.
            foreach (var (acceptance, _) in navigationController.MandantenList)
            {
                if (!MandantType.TryFromValue(acceptance, out var mandant))
                    continue;
                navigationController.Mandant = mandant;
                break;
            }
            container.RegisterInstance<INavigationController>(navigationController);
            container.RegisterInstance<IDataService>(dataService);
            container.RegisterSingleton<IWebApi, WebApi>();
            container.Register<ICustomer, Customer>();
            container.Register<IData, Data>();
            container.RegisterSingleton<IShellViewModel, ShellViewModel>();

            // All modules register before any is initialized, so one module's OnInitialized can
            // resolve types registered by another.
            IModule[] modules = { new TerminalModule(), new SellingCardsModule(), new RegisterViewModule(), new StatisticViewsModule() };
            foreach (var module in modules)
                module.RegisterTypes(container);
            foreach (var module in modules)
                module.OnInitialized(container);

            // ShellView is resolved by its concrete type, which Unity can build without a
            // registration.
            var shell = (ShellView)container.Resolve(typeof(ShellView));
            var shellViewModel = container.Resolve<IShellViewModel>();
            shellViewModel.View = shell;
            // The ViewModel setter makes the shell view model the window's DataContext.
            shell.ViewModel = shellViewModel;
            // Attaching the manager to the shell lets regions declared in its XAML join this
            // manager, where ShellViewModel looks up the main region by name.
            RegionManager.SetRegionManager(shell, regionManager);
            MainWindow = shell;
            shell.Show();
        }
    }
}
