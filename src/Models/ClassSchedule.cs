/*
 * One timetable period with display strings joined from its fields, and the periods of one weekday
 * under a heading, as ClassScheduleViewModel builds them.
 */
using System.Collections.ObjectModel;

namespace MelnoFen.Models
{
    public class StudentClassSchedule
    {
        public string ClassDay { get; set; }
        public string StartTime { get; set; }
        public string StopTime { get; set; }
        public string SubjectCode { get; set; }
        public string SubjectName { get; set; }

        /// <summary>
        /// StartTime 08:30 and StopTime 09:20 give 08:30 - 09:20; the times are shown exactly as
        /// the server sends them.
        /// </summary>
        public string StartStopTimes => string.Format("{0} - {1}", StartTime, StopTime);
        public string SubjectCodeWithName => string.Format("{0} {1}", SubjectCode, SubjectName);
    }

    public class ClassScheduleGroup
    {
        public string ClassDateName { get; set; }
        public ObservableCollection<StudentClassSchedule> ClassScheduleItems { get; set; }
    }
}
