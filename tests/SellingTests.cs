/*
 * Tests the selling module: the receipt app reference that comes from the DataService, and
 * MandatViewModel. MandatViewModel lists the mandants of club 43001 and sets the controller's
 * Mandant when one is chosen, either from the list or by acceptance number. Each choice publishes
 * a CloseEvent.
 */
using GolfServices.Services;
using Microsoft.Data.Sqlite;
using Prism.Container.Unity;
using Prism.Events;
using Prism.Ioc;
using SellingCards;
using SellingCards.ViewModels;
using SystemCard.Base.Classes;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Events;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using Xunit;

namespace Tests;

/// <summary>
/// Tests in this collection run one at a time with TerminalTests, since both replace the static
/// ContainerLocator container.
/// </summary>
[Collection("Container")]
public class SellingTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"golf-{Guid.NewGuid():N}.db");
    private readonly NavigationController _controller = new() { ClubId = 43001 };
    private readonly DataService _service;

    private sealed class View : IMandatView, ISingleMandatView
    {
        public IViewModelFirst ViewModel { set { } }
    }

    public SellingTests()
    {
        _service = new DataService(_path, _controller);
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }

    [Fact]
    public void ReceiptAppReferenceComesFromTheDataService()
    {
        // Only the first four characters are checked.
        var reference = MandantType.FenroLin.Acceptance.GetAppReference(_service);
        Assert.Equal("5712", reference[..4]);
    }

    [Fact]
    public void ChosenMandateBecomesTheMandantAndClosesTheChoice()
    {
        var eventAggregator = new EventAggregator();
        var container = new UnityContainerExtension();
        container.RegisterInstance<IEventAggregator>(eventAggregator);
        container.RegisterInstance<ISingleMandatView>(new View());
        container.Register<ISingleMandatViewModel, SingleMandatViewModel>();
        // The container holding the event aggregator, the view stub and the single-mandate view
        // model becomes the global one.
        ContainerLocator.SetContainerExtension(container);
        var closed = 0;
        Action onClose = () => closed++;
        // Prism keeps this delegate weakly, so GC.KeepAlive at the end keeps the counter
        // subscribed.
        eventAggregator.GetEvent<CloseEvent>().Subscribe(onClose);

        var mandants = new MandatViewModel(new View(), null, _controller, _service, eventAggregator);
        // Club 43001 offers these four mandants, in this order.
        Assert.Equal(new[] { "KüstenCard", "KüstenCard Flexi", "Heide-Golf-Card", "KitzAlps" }, mandants.MandantList.Select(m => m.Name));

        mandants.MandantList[3].SelectMandateExecute();
        Assert.Same(MandantType.KitzAlps, _controller.Mandant);
        Assert.Equal("KitzAlps gewählt", mandants.Message);

        // Choosing by acceptance text picks the mandant with acceptance 23701003.
        mandants.SelectMandantExecute("23701003");
        Assert.Same(MandantType.FenroLinFlexi, _controller.Mandant);
        // Each of the two choices published one close.
        Assert.Equal(2, closed);
        GC.KeepAlive(onClose);
    }
}
