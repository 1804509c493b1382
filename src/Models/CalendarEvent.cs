/*
 * Plain property bags with no logic: a check-in record, an event row as the server stores it, one
 * calendar day with its events, and one event's name and description.
 */
using System;
using System.Collections.ObjectModel;

namespace MelnoFen.Models
{
    public class StudentCheckedInView
    {
        public DateTime CheckedDate { get; set; }
        public string EventName { get; set; }
        public string EventDescription { get; set; }
    }

    public class DBCalendarEvent
    {
        // "yyyy-MM-dd"; StartDateTime is null for an event that has no time.
        public string StartDate { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string EventName { get; set; }
        public string EventDescription { get; set; }
    }

    public class CalendarEvent
    {
        public DateTime? EventDate { get; set; }
        /// <summary>
        /// An ObservableCollection tells bound views when items are added or removed, so a list of
        /// the day's events follows changes to it.
        /// </summary>
        public ObservableCollection<EventModel> DayEvents { get; set; }
    }

    public class EventModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
