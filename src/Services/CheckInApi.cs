/*
 * Fetches one student's check-in records for a given month from the web service and returns them
 * deserialized, waiting synchronously for the response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class CheckInApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/studentcheckedinviews/";

        public static List<StudentCheckedInView> GetCheckedInData(DateTime selectMonth, string studentId)
        {
            var client = new HttpClient();

            // The whole date, day included, is sent in yyyy-MM-dd form, and the student id follows
            // it as the last path segment.
            var strMonthDate = selectMonth.ToString("yyyy-MM-dd");
            var uri = UriService + strMonthDate + "/" + studentId;

            var cDataInView = JsonConvert.DeserializeObject<List<StudentCheckedInView>>(client.GetStringAsync(uri).Result);
            return cDataInView;
        }
    }
}
