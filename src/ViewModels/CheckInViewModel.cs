/*
 * Holds the month, month text and current student for the check-in page and turns one student's
 * monthly check-in records into calendar events keyed by date. SetUpCalendarEvents fetches the
 * records through CheckInApi, groups them by CheckedDate and adds one day entry per distinct
 * value. Callers use the collection it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelnoFen.Models;
using MelnoFen.Services;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Plugin.Calendar.Models;
using MelnoFen.Helpers;
using System.Collections.ObjectModel;

namespace MelnoFen.ViewModels
{
    public class CheckInViewModel : BaseViewModel
    {

        private DateTime _monthYear = DateTime.Today;
        public DateTime MonthYear
        {
            get => _monthYear;
            set => SetProperty(ref _monthYear, value);
        }

        private string _monthText = "";
        public string MonthText
        {
            get => _monthText;
            set => SetProperty(ref _monthText, value);
        }

        private string _studentId = "";
        public string CurrentStudentId
        {
            get => _studentId;
            set => SetProperty(ref _studentId, value);
        }

        public EventCollection Events { get; }


        public CheckInViewModel()
        {
        }


        /// <summary>
        /// Passes straight through to StudentInfoApi for the students linked to a device.
        /// </summary>
        public List<ParentVirtualCard> GetStudents(string deviceId)
        {
            return StudentInfoApi.GetStudents(deviceId);
        }

        public List<StudentCheckedInView> GetCheckedInData(DateTime dateTimeCurrentMonth, string studentId)
        {
            return CheckInApi.GetCheckedInData(dateTimeCurrentMonth, studentId);
        }

        public EventCollection SetUpCalendarEvents(DateTime dt, string studentId)
        {
            var events = new EventCollection();
            var checkinData = GetCheckedInData(dt, studentId);
            // A null or empty fetch result leaves the returned collection empty.
            if (checkinData != null && checkinData.Count > 0)
            {
                // Groups on the full CheckedDate value with no .Date truncation, so records fall
                // into separate groups whenever their values differ at all; the first record of
                // each group supplies the key.
                var checkedInGroup = checkinData.GroupBy(
                    g => g.CheckedDate
                    ).Select(s => s.First()).ToList();
                foreach (var item in checkedInGroup)
                {
                    var edata = new CalendarEvent();

                    edata.EventDate = item.CheckedDate;
                    // Collects every record that shares the value: two records on one day, for
                    // example, yield one day entry holding two EventModels with their names and
                    // descriptions.
                    var groupEvent = checkinData.Where(w => w.CheckedDate == item.CheckedDate);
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



    }
}
