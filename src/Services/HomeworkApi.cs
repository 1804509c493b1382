/*
 * Caches one student's homework assignments in a static list and serves date-based views of it.
 * LoadHomeworkData must complete before GetAllHomework or GetHomeworkByDate run, because both read
 * the cache and a null list makes their LINQ calls throw. Each load replaces the previous
 * student's data.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using MelnoFen.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MelnoFen.Services
{
    public static class HomeworkApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/studenthomeworkassignments/";
        /// <summary>
        /// Shared by every caller in the process, so the most recent load wins.
        /// </summary>
        static List<StudentHomeworkAssignment> HomeworkData { get; set; }

        public static async Task<List<StudentHomeworkAssignment>> LoadHomeworkData(string studentID)
        {
            var client = new HttpClient();
            // คำสั่งงาน ตาม StudentID
            var uri = UriService + studentID;
            HomeworkData = JsonConvert.DeserializeObject<List<StudentHomeworkAssignment>>(await client.GetStringAsync(uri));
            return HomeworkData;
        }

        // จะ return ค่าเป็น วันแต่ละวันที่ กลุ่มคำสั่ง
        public static List<StudentHomeworkAssignment> GetAllHomework()
        {
            // Keeps the first assignment of each calendar day, with time of day ignored, in the
            // order days first appear, giving one representative entry per day.
            var list = HomeworkData
                .GroupBy(p => p.AssignDate.Date)
                .Select(g => g.First())
                .ToList();
            return list;
        }

        // จะ return ค่าเป็น รายการคำสั่ง ตามวันที่
        public static List<StudentHomeworkAssignment> GetHomeworkByDate(DateTime assignDate)
        {
            var hmg = HomeworkData
                .Where(w => w.AssignDate.Date == assignDate.Date)
                .ToList();
            return hmg;
        }
    }
}
