/*
 * Keeps one Counter per name in a shared static dictionary; a counter is created on first use and
 * never removed. Start and BeginFrame both restart the named stopwatch. Stop reports only that one
 * run. EndFrame also adds the run to a running total and count, and reports the average. Calls for
 * a name must pair a start with a stop, and code using the same name shares one stopwatch and one
 * average.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Brabenex.Diagnostics
{
    /// <summary>
    /// Measures how long each named piece of work takes and reports it to the debug trace.
    /// Start/Stop time one run; BeginFrame/EndFrame time a piece that repeats, with its average.
    /// </summary>
    public static class WorkTimeCounter
    {
        /// <summary>
        /// TotalTicks and Count change only in EndFrame, so runs timed with Start/Stop never affect
        /// the average.
        /// </summary>
        private class Counter
        {
            public readonly Stopwatch Watch = new Stopwatch();
            public long TotalTicks;
            public int Count;
        }

        private static readonly Dictionary<string, Counter> counters = new Dictionary<string, Counter>();

        public static void Start(string name)
        {
            GetCounter(name).Watch.Restart();
        }

        public static void Stop(string name)
        {
            var counter = GetCounter(name);
            counter.Watch.Stop();
            Debug.WriteLine(string.Format("{0}: {1} ms", name, counter.Watch.ElapsedMilliseconds));
        }

        public static void BeginFrame(string name)
        {
            GetCounter(name).Watch.Restart();
        }

        public static void EndFrame(string name)
        {
            var counter = GetCounter(name);
            counter.Watch.Stop();
            // ElapsedTicks are Stopwatch ticks, not TimeSpan ticks, so the average divides by
            // Stopwatch.Frequency. For example, 3 frames totalling 30000 ticks at 10,000,000 ticks
            // per second give 30000*1000/10000000/3 = 1.0 ms.
            counter.TotalTicks += counter.Watch.ElapsedTicks;
            counter.Count++;
            Debug.WriteLine(string.Format("{0}: {1:0.0} ms, average {2:0.0} ms over {3}", name,
                                          counter.Watch.Elapsed.TotalMilliseconds,
                                          counter.TotalTicks * 1000.0 / Stopwatch.Frequency / counter.Count, counter.Count));
        }

        private static Counter GetCounter(string name)
        {
            // Only the dictionary lookup and insert are locked; the stopwatch and totals are
            // updated after the lock is released.
            lock (counters) {
                Counter counter;
                if (!counters.TryGetValue(name, out counter)) {
                    counter = new Counter();
                    counters.Add(name, counter);
                }
                return counter;
            }
        }
    }
}
