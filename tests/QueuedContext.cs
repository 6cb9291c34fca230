using System.Collections.Concurrent;
using Xunit;

namespace Tests;

/// <summary>
/// Holds what a BackgroundWorker posts back when it completes, so a test runs the completions on its
/// own thread, in the order it chooses.
/// </summary>
internal sealed class QueuedContext : SynchronizationContext
{
    private readonly BlockingCollection<(SendOrPostCallback callback, object state)> _posts = new();

    public override void Post(SendOrPostCallback d, object state) => _posts.Add((d, state));

    public Action Next()
    {
        Assert.True(_posts.TryTake(out var post, TimeSpan.FromSeconds(10)));
        return () => post.callback(post.state);
    }

    public static void Run(Action<QueuedContext> test)
    {
        var previous = Current;
        var context = new QueuedContext();
        SetSynchronizationContext(context);
        try
        {
            test(context);
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}
