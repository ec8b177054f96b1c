// Stand-in for the phone's UI thread and dialogs under Xamarin.Forms (not available here).
// One UI SynchronizationContext runs the app's work; async void handlers report to it, so the screen
// and the tests can wait until a tap's work is done or an alert waits for an answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.StandIn
{
    public sealed class UiContext : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        int operations;
        Thread thread;
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(50);

        public int PendingOperations => Volatile.Read(ref operations);
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

        /// <summary>
        /// Unlike the base class, which runs the callback on the calling thread, this runs it on
        /// the UI thread and blocks until it is done; on the UI thread itself it runs at once.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == thread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
                if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Unlike the base SynchronizationContext, whose CreateCopy returns a new context, this
        /// returns the same instance, so every copy shares one queue and one operation count.
        /// </summary>
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the posted work on the calling thread (the UI thread) until the app is idle:
        /// nothing queued and no handler running but those waiting on a dialog for the user. An exception that
        /// escapes the app's handlers is rethrown here, as it would crash the app on the phone.</summary>
        public void RunUntilIdle(TimeSpan timeout)
        {
            thread = Thread.CurrentThread;
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                var deadline = DateTime.UtcNow + timeout;
                while (true)
                {
                    while (queue.TryTake(out var item)) item.Item1(item.Item2);
                    // Idle once no handler runs (or only those waiting on a dialog) and nothing more arrives for a moment:
                    // work the app starts without awaiting it (an async Task nobody awaits) posts back here too.
                    if (PendingOperations <= 0 || Host.WaitingForUser && PendingOperations <= Host.Alerts.Count + Host.Popups.Count)
                    {
                        if (!queue.TryTake(out var late, Quiet)) return;
                        late.Item1(late.Item2);
                        continue;
                    }
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) throw new TimeoutException("The app is still busy.");
                    if (queue.TryTake(out var next, left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50)))
                        next.Item1(next.Item2);
                }
            }
            finally { SetSynchronizationContext(previous); }
        }
    }

    public sealed class Alert
    {
        internal readonly TaskCompletionSource<string> Answer = new TaskCompletionSource<string>();
        public Page Page { get; internal set; }
        public string Title { get; internal set; }
        public string Message { get; internal set; }
        /// <summary>The choices, in order; for a plain alert the only one is its cancel button.</summary>
        public IReadOnlyList<string> Choices { get; internal set; }
        internal string Accept;
        public override string ToString() => $"{Title}: {Message} [{string.Join(" | ", Choices)}]";
    }

    /// <summary>What the phone's platform provides to the app: the UI thread, alerts, toasts, popups, opened links.</summary>
    public static class Host
    {
        public static UiContext Ui { get; private set; } = new UiContext();
        public static readonly List<Alert> Alerts = new List<Alert>();
        public static readonly List<string> Toasts = new List<string>();
        public static readonly List<Xamarin.CommunityToolkit.UI.Views.Popup> Popups = new List<Xamarin.CommunityToolkit.UI.Views.Popup>();
        /// <summary>Everything the app opened outside itself (links, maps), in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static bool WaitingForUser => Alerts.Count > 0 || Popups.Count > 0;

        /// <summary>Starts over with a new UI thread context and no dialogs (a new process on the phone).</summary>
        public static void Reset()
        {
            Ui = new UiContext();
            Alerts.Clear(); Toasts.Clear(); Popups.Clear(); Opened.Clear();
        }

        public static void Post(Action action) => Ui.Post(_ => action(), null);

        internal static async Task<bool> ShowAlert(Page page, string title, string message, string accept, string cancel)
        {
            var choices = new List<string>();
            if (accept != null) choices.Add(accept);
            if (cancel != null) choices.Add(cancel);
            var alert = new Alert { Page = page, Title = title, Message = message, Choices = choices, Accept = accept };
            Alerts.Add(alert);
            var answer = await alert.Answer.Task;
            return accept != null && answer == accept;
        }

        internal static Task<string> ShowActionSheet(Page page, string title, string cancel, string destruction, string[] buttons)
        {
            var choices = buttons.Concat(new[] { destruction, cancel }).Where(c => c != null).ToList();
            var alert = new Alert { Page = page, Title = title, Message = "", Choices = choices };
            Alerts.Add(alert);
            return alert.Answer.Task;
        }

        /// <summary>Answers the oldest waiting alert with one of its choices (matched case-insensitively, or by number from 1).</summary>
        public static void AnswerAlert(string choice)
        {
            if (Alerts.Count == 0) throw new InvalidOperationException("No alert is waiting.");
            var alert = Alerts[0];
            var picked = alert.Choices.FirstOrDefault(c => string.Equals(c.Trim(), choice.Trim(), StringComparison.OrdinalIgnoreCase));
            if (picked == null && int.TryParse(choice, out var n) && n >= 1 && n <= alert.Choices.Count) picked = alert.Choices[n - 1];
            if (picked == null) throw new ArgumentException($"The alert has no choice '{choice}': {alert}");
            Alerts.RemoveAt(0);
            alert.Answer.SetResult(picked);
        }
    }
}
