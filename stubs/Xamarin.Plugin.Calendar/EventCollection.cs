// Stand-in for the Xamarin.Plugin.Calendar package (not served here): a small working calendar control with only the members MelnoFen uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin.Plugin.Calendar.Models
{
    /// <summary>Events per day: keys compare by date only, values are plain collections of event objects.</summary>
    public class EventCollection : Dictionary<DateTime, ICollection>
    {
        public EventCollection() : base(DayComparer.Instance) { }

        private sealed class DayComparer : IEqualityComparer<DateTime>
        {
            public static readonly DayComparer Instance = new DayComparer();
            public bool Equals(DateTime x, DateTime y) => x.Date == y.Date;
            public int GetHashCode(DateTime obj) => obj.Date.GetHashCode();
        }
    }
}
