/*
 * One homework assignment with its assign and due dates as short Thai strings, and a group of
 * homework under a heading with a count, both held as text.
 */
using System;
using System.Collections.ObjectModel;
using MelnoFen.Helpers;

namespace MelnoFen.Models
{
    public class StudentHomeworkAssignment
    {
        public DateTime AssignDate { get; set; }
        public DateTime DueDate { get; set; }
        public string SubjectName { get; set; }
        public string LecturerNameThai { get; set; }
        public string HomeworkText { get; set; }

        public string AssignDateStr => DateTimeThaiConverter.ConvertToThaiStringShort(AssignDate);
        public string DueDateStr => DateTimeThaiConverter.ConvertToThaiStringShort(DueDate);
    }

    public class HomeworkGroup
    {
        public string AssignDate { get; set; }
        /// <summary>
        /// This is a string, not a number, so it is shown exactly as it was set.
        /// </summary>
        public string TotalHomework { get; set; }
        public ObservableCollection<StudentHomeworkAssignment> HomeworkItems { get; set; }
    }
}
