using System.Collections.Concurrent;
using System.Threading;
using System.Timers;

namespace DrameTro.OQ.StrategyBase
{
    /// <summary>
    /// Runs timer handlers one call at a time per name. Every trader wraps its handler with the
    /// queue of the same name ("timerScheduler", "timerStatusCheck"), so the handlers of all
    /// traders take turns: a call arriving while another runs waits for it. A call of a handler
    /// whose previous call is still waiting is dropped, because that waiting call does the same
    /// work (the timer fires again anyway), so a slow handler cannot pile up calls.
    /// </summary>
    public class ActionQueue
    {
        private static readonly ConcurrentDictionary<string, ActionQueue> queues = new ConcurrentDictionary<string, ActionQueue>();
        private readonly object runLock = new object();

        private ActionQueue()
        {
        }

        /// <summary>
        /// The queue of this name, created on first use.
        /// </summary>
        public static ActionQueue Get(string name)
        {
            return queues.GetOrAdd(name, n => new ActionQueue());
        }

        public ElapsedEventHandler Wrap(ElapsedEventHandler handler)
        {
            int waiting = 0;
            return (sender, e) =>
            {
                if (Interlocked.CompareExchange(ref waiting, 1, 0) != 0)
                    return;
                lock (runLock)
                {
                    Interlocked.Exchange(ref waiting, 0);
                    handler(sender, e);
                }
            };
        }
    }
}
