/*
 * Fetches the school calendar from the web service, waits synchronously for the response and
 * deserializes the JSON body into calendar events.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class CalendarApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/calendars/";

        public static List<DBCalendarEvent> GetSchoolGoogleCalendar()
        {
            var client = new HttpClient();
            var uri = UriService;
            
            // A JSON body of null yields a null list, which GoogleCalendarViewModel checks for
            // before use.
            var dbCalendarEvents = JsonConvert.DeserializeObject<List<DBCalendarEvent>>(client.GetStringAsync(uri).Result);
            return dbCalendarEvents;
        }
    }
}
