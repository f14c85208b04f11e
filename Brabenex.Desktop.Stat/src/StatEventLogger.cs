/*
 * Filters events before they go to the repository, according to each event's fix type. It keeps a
 * dictionary keyed by events, with itself as the comparer, so keys match on type and content but
 * not on When. The stored time is the When of the last recorded occurrence, and the cache lives as
 * long as the logger does.
 */
using System;
using System.Collections.Generic;

namespace Brabenex.Desktop.Stat
{
    public class StatEventLogger: IStatEventLogger, IEqualityComparer<StatEvent>
    {
        private IStatEventRepository repo;
        private IStatEventFixTypeProvider fixTypeProvider;
        private Dictionary<StatEvent, DateTime> cachedEvents;

        public StatEventLogger(IStatEventRepository repo, IStatEventFixTypeProvider fixTypeProvider)
        {
            this.repo = repo;
            this.fixTypeProvider = fixTypeProvider;
            cachedEvents = new Dictionary<StatEvent, DateTime>(this);
        }

        public void LogStatEvent(StatEvent ev)
        {
            // Intervals are measured with the event's own When, not with the clock at the time of
            // the call.
            var now = ev.When;
            var fixType = fixTypeProvider.GetEventFixType(ev);
            if (fixType == EventFixType.OncePerSession)
            {
                // After the first occurrence, equal events are dropped for the rest of this
                // logger's lifetime.
                if (cachedEvents.ContainsKey(ev)) return;
                cachedEvents.Add(ev, now);
                repo.AddEvent(ev);
                return;
            }
            if (fixType == EventFixType.OncePer10MinInterval)
            {
                DateTime timeout;
                if (cachedEvents.TryGetValue(ev, out timeout))
                {
                    // A repeat must come strictly more than 10 minutes after the last recorded
                    // one: recorded at minute 0, it is dropped at 10:00 and recorded at 10:01,
                    // which restarts the window.
                    if (now > timeout.Add(TimeSpan.FromMinutes(10)))
                    {
                        cachedEvents[ev] = now;
                        repo.AddEvent(ev);
                    }
                } else
                {
                    cachedEvents.Add(ev, now);
                    repo.AddEvent(ev);
                }
                return;
            }
            repo.AddEvent(ev);
        }

        bool IEqualityComparer<StatEvent>.Equals(StatEvent x, StatEvent y)
        {
            return x.Equals(y, true);
        }

        int IEqualityComparer<StatEvent>.GetHashCode(StatEvent obj)
        {
            return obj.GetHashCode(true);
        }
    }
}
