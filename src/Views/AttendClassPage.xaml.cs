/*
 * Shows the students linked to this device in a carousel, with a calendar of events for the
 * selected student. On appearing, and on each app resume while the page is shown, GetData loads
 * the students by the stored device id, binds them to the carousel and fills the calendar for the
 * first one. Swiping the carousel rebuilds the calendar for the new current student and stores its
 * id on the shared view model. Both paths need internet access and otherwise show an alert asking
 * the user to check the connection.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendClassPage : ContentPage
    {
        /// <summary>
        /// Shared by the load path and the swipe handler; the swipe handler keeps its
        /// CurrentStudentId in step with the carousel.
        /// </summary>
        CheckInViewModel vm;
        public AttendClassPage()
        {
            InitializeComponent();

            vm = new CheckInViewModel();
        }

        /// <summary>
        /// The loading overlay is shown first, so every exit below (no card, success, no network)
        /// must hide it.
        /// </summary>
        private void collectStudents_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            UserDialogs.Instance.ShowLoading("", MaskType.Gradient);

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var currentCard = e.CurrentItem as ParentVirtualCard;

                // The 'as' cast yields null when there is no current item or it is not a
                // ParentVirtualCard, and the handler then stops.
                if (currentCard == null)
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                var currentStudentId = currentCard.StudentID;

                vm.CurrentStudentId = currentStudentId;

                CalendarCtrl.Events = vm.SetUpCalendarEvents(DateTime.Now, currentStudentId);

                CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);

                // The tap command is replaced on each swipe, so the date label follows the tapped
                // date.
                CalendarCtrl.DayTappedCommand = new Command(() =>
                {
                    CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);
                });

                UserDialogs.Instance.HideLoading();
            }
            else
            {
                UserDialogs.Instance.HideLoading();

                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        /// <summary>
        /// Subscribed on each appearance and removed in OnDisappearing, so handlers do not stack
        /// across visits.
        /// </summary>
        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;

            GetData();
        }

        void GetData()
        {
            var isAuthorized = Preferences.Get("registered", false);

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var deviceId = Preferences.Get("device_id", "");

                // With no stored device id nothing is loaded and no alert is shown.
                if (!string.IsNullOrEmpty(deviceId))
                {
                    var students = vm.GetStudents(deviceId);

                    collectStudents.ItemsSource = students;

                    // On an empty list this is the default value of StudentID, which is still
                    // passed to SetUpCalendarEvents.
                    var firstStudentId = students.Select(s => s.StudentID).FirstOrDefault();

                    CalendarCtrl.Events = vm.SetUpCalendarEvents(DateTime.Now, firstStudentId);

                    CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);

                    CalendarCtrl.DayTappedCommand = new Command(() =>
                    {
                        CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);
                    });

                    // studentNames is filled but not used after the loop.
                    var studentNames = new List<string>();

                    foreach (var student in students)
                    {
                        var stuName = string.Format("{0} {1}", student.StudentID, student.StudentFirstNameThai);

                        studentNames.Add(stuName);
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            GetData();
        }

        protected override void OnDisappearing()
        {
            (Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;

            base.OnDisappearing();
        }
    }
}
