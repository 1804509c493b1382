/*
 * Fetches a student's periods and groups them by weekday for a grouped list, returning a fresh
 * view model rather than filling this one.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MelnoFen.Models;
using MelnoFen.Services;

namespace MelnoFen.ViewModels
{
    public class ClassScheduleViewModel
    {
        public ObservableCollection<ClassScheduleGroup> ClassScheduleGroups { get; set; }

        /// <summary>
        /// Returns a new view model with the student's periods grouped by day, in timetable order.
        /// </summary>
        public async Task<ClassScheduleViewModel> LoadData(string studentID)
        {
            var schedules = await ClassScheduleApi.GetClassSchedules(studentID);

            // GroupBy orders the days by their first appearance in the server's list and keeps the
            // server's order inside each day; each heading is วัน followed by the ClassDay text as
            // sent.
            var groups = schedules
                .GroupBy(s => s.ClassDay)
                .Select(g => new ClassScheduleGroup
                {
                    ClassDateName = "วัน" + g.Key,
                    ClassScheduleItems = new ObservableCollection<StudentClassSchedule>(g)
                });

            return new ClassScheduleViewModel { ClassScheduleGroups = new ObservableCollection<ClassScheduleGroup>(groups) };
        }
    }
}
