/*
 * Tests the round-choice dialog and the card number control. The dialog writes the pressed button
 * into its parameters and publishes a BookingEvent. The control publishes a CardNumberEvent once
 * eight digits are entered. OversightTests drive OversightViewModel against a temporary SQLite
 * file and use QueuedContext to run its background completions in a chosen order.
 */
using Prism.Dialogs;
using Prism.Events;
using RegisterRound.Events;
using RegisterRound.ViewModels;
using RegisterRound.Views;
using SystemCard.Base.Events;
using SystemCard.Base.Regions;
using Xunit;

namespace Tests;

public class RegisterRoundTests
{
    /// <summary>
    /// The view model only assigns itself to the view, so the setter can do nothing.
    /// </summary>
    private sealed class CardNumberView : ICardNumberControlView
    {
        public IViewModelFirst ViewModel { set { } }
    }

    /// <summary>
    /// "false" goes through the close command, which writes "C" and publishes nothing; "3" and "9"
    /// go through the book command and are published unchanged.
    /// </summary>
    [Theory]
    [InlineData("3", "3")]
    [InlineData("9", "9")]
    [InlineData("false", "C")]
    public void RoundDialogWritesTheChoiceAndPublishesABooking(string button, string bresult)
    {
        var eventAggregator = new EventAggregator();
        var booked = new List<string>();
        Action<string> onBooking = booked.Add;
        // Prism keeps subscribed delegates weakly by default, so the delegate is held in a local
        // and GC.KeepAlive at the end keeps it from being collected.
        eventAggregator.GetEvent<BookingEvent>().Subscribe(onBooking);
        var dialog = new ChooseRoundDialogViewModel(eventAggregator);
        var parameters = new DialogParameters { { "message", "Runde?" }, { "enabled18", true }, { "enabled9", false } };

        dialog.OnDialogOpened(parameters);
        if (button == "false")
            dialog.CloseDialogCommand.Execute(button);
        else
            dialog.BookOperationCommand.Execute(button);

        // The flags come from "enabled18" and "enabled9" in the parameters.
        Assert.True(dialog.Enabled18);
        Assert.False(dialog.Enabled9);
        // The dialog writes its result back into the same parameters object it was opened with.
        Assert.Equal(bresult, parameters.GetValue<string>("bresult"));
        Assert.Equal(button == "false" ? new string[0] : new[] { button }, booked);
        GC.KeepAlive(onBooking);
    }

    [Fact]
    public void CardNumberControlPassesOnOnlyEightDigits()
    {
        var eventAggregator = new EventAggregator();
        var published = new List<string>();
        Action<string> onNumber = published.Add;
        eventAggregator.GetEvent<CardNumberEvent>().Subscribe(onNumber);
        var control = new CardNumberControlViewModel(new CardNumberView(), eventAggregator) { CardNumber = "3100000" };

        // Seven digits keep the command disabled; the eighth enables it.
        Assert.False(control.TextChangedCommand.CanExecute(null));
        control.CardNumber = "31000001";
        Assert.True(control.TextChangedCommand.CanExecute(null));
        control.TextChangedCommand.Execute(null);

        Assert.Equal(new[] { "31000001" }, published);
        GC.KeepAlive(onNumber);
    }
}

public class OversightTests : IDisposable
{
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"golf-{Guid.NewGuid():N}.db");

    private sealed class View : IOversightView
    {
        public IViewModelFirst ViewModel { set { } }
    }

    public void Dispose()
    {
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }

    [Fact]
    public void OverviewListsEveryRecordOfTheCard()
    {
        var controller = new SystemCard.Base.Classes.NavigationController { ClubId = 43001 };
        var service = new GolfServices.Services.DataService(_path, controller);
        service.SellFenroLinMaxi("31000001", new SystemCard.Base.Classes.Customer { LastName = "Meyer" }).Wait();
        service.SellFenroLinMaxi("31000002", new SystemCard.Base.Classes.Customer { LastName = "Kunz" }).Wait();
        service.BookingAccess("31000001", "3", "Meyer", "", null, "23701002");
        // The view model reads from the same service and controller that sold the cards.
        var overview = new OversightViewModel(new View(), null, controller, service) { Acceptance = 23701002, CardNumber = 31000001 };
        var done = new ManualResetEventSlim();
        // Filtering finishes off the test thread, so the test waits until FilterData has been set.
        overview.PropertyChanged += (s, e) =>
        {
            if (overview.FilterData != null)
                done.Set();
        };

        overview.ExecuteFilterExecute();

        Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
        // Only card 31000001's rows appear, its sale and then its 18-hole booking; the other
        // card's sale is left out.
        Assert.Equal(new[] { "V", "3" }, overview.FilterData.Select(r => r.DataType));
        Assert.All(overview.FilterData, r => Assert.Equal(31000001, r.CardNumber));

        // Under QueuedContext the completions are queued instead of running, so the test decides
        // their order.
        QueuedContext.Run(context =>
        {
            overview.ExecuteFilterExecute();
            // The first run's completion is taken but held back.
            var overtaken = context.Next();
            overview.CardNumber = 31000002;
            overview.ExecuteFilterExecute();
            context.Next()();
            // The older completion runs last, yet FilterData keeps the newer card's rows, so an
            // overtaken run does not overwrite the later result.
            overtaken();
            Assert.All(overview.FilterData, r => Assert.Equal(31000002, r.CardNumber));

            using (var connection = new Microsoft.Data.Sqlite.SqliteConnection($"Data Source={_path}"))
                Dapper.SqlMapper.Execute(connection, "DROP TABLE Bookings");
            // With the table gone the query fails, and its completion leaves FilterData null.
            overview.ExecuteFilterExecute();
            context.Next()();
            Assert.Null(overview.FilterData);
        });
    }
}
