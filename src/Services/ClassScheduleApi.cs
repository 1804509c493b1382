/*
 * Fetches a student's timetable as JSON from the school server and deserializes it into a list of
 * periods.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class ClassScheduleApi
    {
        /// <summary>
        /// This is not readonly, so the base address can be replaced before any call; the student
        /// ID is appended directly, so the address must end with a slash.
        /// </summary>
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/studentclassschedules/";

        public static async Task<List<StudentClassSchedule>> GetClassSchedules(string studentID)
        {
            var client = new HttpClient();
            var uri = UriService + studentID;

            return JsonConvert.DeserializeObject<List<StudentClassSchedule>>(await client.GetStringAsync(uri));
        }
    }
}
