/*
 * Tests StatisticViewModel against a temporary SQLite file. Its filter runs in the background,
 * counts the matching records, sums their prices and reports through StatusMessage and IsWorking.
 * The controller's MandantenList is filled from GetMandates before the view model is built. Club
 * input that does not parse is refused before any work starts, and a failing query leaves
 * FilterData null.
 */
using GolfServices.Services;
using Microsoft.Data.Sqlite;
using StatisticViews.ViewModels;
using SystemCard.Base.Classes;
using SystemCard.Base.Interfaces;
using SystemCard.Base.Regions;
using Xunit;

namespace Tests;

public class StatisticTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"golf-{Guid.NewGuid():N}.db");

    private sealed class View : IStatisticView
    {
        public IViewModelFirst ViewModel { set { } }
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }

    [Fact]
    public void FilterCountsTheRecordsAndSumsTheirPricesInEuros()
    {
        var controller = new NavigationController { ClubId = 43001 };
        var service = new DataService(_path, controller);
        // Each mandant is keyed by its acceptance parsed as an int.
        foreach (var mandate in service.GetMandates(43001))
            controller.MandantenList.Add((int.Parse(mandate.Acceptance), mandate));
        service.SellFenroLinMaxi("31000001", new Customer { LastName = "Meyer" }).Wait();
        service.SellFenroLinMini("31000002", new Customer { LastName = "Kunz" }).Wait();
        service.SellHeideGolfCard("21000001", new Customer { LastName = "Heide" }).Wait();
        service.BookingAccess("31000001", "3", "Meyer", "", null, "23701002");
        // SatzArt "V" limits the count to sales, and the selection limits it to the KüstenCard
        // mandant.
        var statistic = new StatisticViewModel(new View(), null, controller, service) { SelectedItem = "KüstenCard", SatzArt = "V" };
        var done = new ManualResetEventSlim();
        statistic.PropertyChanged += (s, e) =>
        {
            // The filter finishes off the test thread, and IsWorking turning false marks its end.
            if (e.PropertyName == nameof(StatisticViewModel.IsWorking) && !statistic.IsWorking)
                done.Set();
        };

        statistic.ExecuteFilterCommand.Execute(null);

        Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
        Assert.Equal(2, statistic.Anzahl);
        // Two KüstenCard sales match: the Maxi's 18500 cents and the Mini's sale make 304.00
        // euros, so the Mini sold for 11900 cents; the Heide sale and the booking are left out.
        Assert.Equal(304.00M, statistic.Summe);
        Assert.Equal("Vorgang beendet", statistic.StatusMessage);
        Assert.Equal(new[] { "Alle", "KüstenCard", "KüstenCard Flexi", "Heide-Golf-Card", "KitzAlps" }, statistic.MandantenSource);

        // A letter O stands where a zero belongs; the check fails before anything runs, so
        // IsWorking is already false when Execute returns.
        statistic.ClubStart = "43OO1";
        statistic.ExecuteFilterCommand.Execute(null);
        Assert.False(statistic.IsWorking);
        Assert.Equal("Ungültige Club-Nr.", statistic.StatusMessage);

        statistic.ClubStart = "43001";
        using (var connection = new SqliteConnection($"Data Source={_path}"))
            Dapper.SqlMapper.Execute(connection, "DROP TABLE Bookings");
        // QueuedContext lets the failed run's completion execute on this thread before the
        // assertions.
        QueuedContext.Run(context =>
        {
            statistic.ExecuteFilterCommand.Execute(null);
            context.Next()();
        });
        Assert.False(statistic.IsWorking);
        Assert.Null(statistic.FilterData);
        Assert.NotEqual("Vorgang beendet", statistic.StatusMessage);
    }
}
