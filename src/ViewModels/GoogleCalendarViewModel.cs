/*
 * Builds the school calendar's events once, in the constructor, by fetching all events through
 * CalendarApi and grouping them by calendar day. An event without a start time gets one parsed
 * from its date string before grouping, so every event has a day to be filed under. The class also
 * holds a month value and display strings, and formats a month through DateTimeThaiConverter.
 */
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using Xamarin.Plugin.Calendar.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using System.Resources;

using System.Linq;

namespace MelnoFen.ViewModels
{
    public class GoogleCalendarViewModel : BaseViewModel
    {
        private DateTime _monthYear = DateTime.Today;
        public DateTime MonthYear
        {
            get =>  _monthYear;
            set => SetProperty(ref _monthYear, value);
        }

        public EventCollection Events { get; }


        string _testt = "";
        public string Testt
        {
            get => _testt;
            set => SetProperty(ref _testt, value);
        }


        public GoogleCalendarViewModel()
        {
            // The fetch runs synchronously while the view model is constructed, so any fetch
            // exception surfaces from the constructor.
            Events = SetUpCalendarEvents();
        }

        private EventCollection SetUpCalendarEvents()
        {
            var events = new EventCollection();
            var dbEvents = CalendarApi.GetSchoolGoogleCalendar();
            if (dbEvents != null && dbEvents.Count > 0)
            {
                foreach (var dbEvent in dbEvents)
                {
                    if (dbEvent.StartDateTime == null)
                    {
                        DateTime dtx;
                        // The date string must match yyyy-MM-dd exactly; if parsing fails, dtx is
                        // DateTime.MinValue, so such events land on that day rather than being
                        // dropped.
                        DateTime.TryParseExact(dbEvent.StartDate, "yyyy-MM-dd", new CultureInfo("en-US"), DateTimeStyles.None, out dtx);
                        dbEvent.StartDateTime = dtx;
                    }
                }

                // Groups by .Date, so events at different times on one day share a group, and the
                // first event of each day represents it.
                var groupDatetime = dbEvents.GroupBy(
                    g => g.StartDateTime.Value.Date
                    ).Select(s => s.First()).ToList();

                foreach (var item in groupDatetime)
                {
                    var edata = new CalendarEvent();

                    // EventDate keeps that first event's time of day, and the key added below uses
                    // it unchanged, so a key may carry a time component.
                    edata.EventDate = item.StartDateTime;
                    var groupEvent = dbEvents.Where(w => w.StartDateTime.Value.Date == item.StartDateTime.Value.Date);
                    var groupList = new List<EventModel>();
                    foreach (var ev in groupEvent)
                    {
                        groupList.Add(new EventModel
                        {
                            Name = ev.EventName,
                            Description = ev.EventDescription,
                        });
                    }
                    edata.DayEvents = new ObservableCollection<EventModel>(groupList);

                    events.Add(edata.EventDate.Value, edata.DayEvents);

                }
            }

            return events;
        }

        string _monthThaiText = "AAAA";
        public string MonthThaiText
        {
            get => _monthThaiText;
            set => SetProperty(ref _monthThaiText, value);
        }

        public string GetThaiMonthYear(DateTime dt)
        {
            return DateTimeThaiConverter.ConvertToThaiMonthString(dt);
        }


    }
}
