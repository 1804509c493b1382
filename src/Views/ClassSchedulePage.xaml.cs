/*
 * Shows the device's student cards in a carousel and, for the selected card, that student's class
 * schedule in a grouped list. OnAppearing subscribes to the app's resume event and calls GetData.
 * GetData reads the stored device id, fetches the cards through PaymentApi and sets them as the
 * carousel's items. A change of the carousel's current card calls GetStudentClassSchedules. That
 * method loads a ClassScheduleViewModel in the background, then binds it on the main thread or
 * shows the info panel. Network access is checked before each fetch, and OnDisappearing removes
 * the resume subscription, so resumes reload the page only while it is shown.
 */
using MelnoFen.Models;
using MelnoFen.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System;
using MelnoFen.ViewModels;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace MelnoFen.Views
{
    public partial class ClassSchedulePage : ContentPage
    {
        /// <summary>
        /// Read and cleared only in GetStudentClassSchedules, where it makes only the first
        /// schedule load block its caller.
        /// </summary>
        private bool isFirstLoad = true;
        public ClassSchedulePage()
        {
            InitializeComponent();

            // Checked once, at construction: online hides the info panel, offline shows the alert
            // and leaves the panel's visibility as it was.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                stkDisplayInfo.IsVisible = false;
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }


        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisappearing keeps one handler per appearance;
        /// each appearance also reloads the cards.
        /// </summary>
        protected override void OnAppearing()
        {
            (Xamarin.Forms.Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;
            GetData();
        }

        /// <summary>
        /// Raised by App through OnResumeHandler while the page is shown.
        /// </summary>
        void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            GetData();
        }
        protected override void OnDisappearing()
        {
            (Xamarin.Forms.Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
        }
        /// <summary>
        /// A null argument or a current item that is not a CardSummary is ignored; offline, the
        /// list's binding is cleared so no schedule stays on screen.
        /// </summary>
        private void collectStudents_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                if (e != null)
                {
                    var _cardSummary = e.CurrentItem as CardSummary;
                    if (_cardSummary != null)
                    {
                        GetStudentClassSchedules(_cardSummary.StudentID);
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                ListViewClassSchedule.BindingContext = null;
            }
        }
        private void GetData()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                var deviceID = Preferences.Get("device_id", "");
                // With no stored device id the carousel is left unchanged and no card lookup is
                // made. A failed lookup leaves it unchanged too, and is told like a lost connection.
                if (!string.IsNullOrEmpty(deviceID))
                {
                    try
                    {
                        // The lookup runs synchronously on the calling thread; any exception it
                        // throws is caught below.
                        var cardList = GetCardSummary(deviceID);
                        collectStudents.ItemsSource = cardList;
                    }
                    catch (Exception)
                    {
                        UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }

        }
        private void GetStudentClassSchedules(string studentID)
        {
            UserDialogs.Instance.ShowLoading("", Acr.UserDialogs.MaskType.Gradient);
            ClassScheduleViewModel data = null;
            // ContinueWith runs whether the load succeeded or threw, so a failed LoadData leaves
            // data null and reaches the else branch.
            var loading = Task.Run(async () =>
            {
                data = await new ClassScheduleViewModel().LoadData(studentID);
            }).ContinueWith((result) =>
            {
                // The continuation runs on a pool thread, so every view change is posted to the
                // main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Bound before the count check, so an empty model is still set as the context.
                    ListViewClassSchedule.BindingContext = data;
                    // Zero groups, or a null data when the load failed, shows the "no timetable"
                    // message in place of the list.
                    if (data?.ClassScheduleGroups.Count > 0)
                    {
                        ListViewClassSchedule.BindingContext = data;
                        ListViewClassSchedule.IsVisible = true;
                        stkDisplayInfo.IsVisible = false;
                        UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        lblDisplayInfo.Text = "ไม่มีข้อมูลตารางเรียน";
                        ListViewClassSchedule.IsVisible = false;
                        stkDisplayInfo.IsVisible = true;
                    }
                    UserDialogs.Instance.HideLoading();
                });
            });
            // On the first load only, the calling thread waits until the background load has
            // finished, whether or not it succeeded; later loads return at once and the
            // continuation fills the list when it arrives.
            if (isFirstLoad)
            {
                // The awaited task is the continuation, which ends once the UI work is posted, not
                // once it has run.
                loading.Wait();
            }
            isFirstLoad = false;
        }

        /// <summary>
        /// The returned list goes straight to the carousel's ItemsSource in GetData.
        /// </summary>
        public List<CardSummary> GetCardSummary(string deviceId)
        {
            return PaymentApi.GetCardSummary(deviceId);
        }
    }

}
