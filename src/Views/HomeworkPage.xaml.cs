using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using MelnoFen.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    public partial class HomeworkPage : ContentPage
    {

        private bool isFirstLoad = true;

        public HomeworkPage()
        {
            InitializeComponent();
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                stkDisplayInfo.IsVisible = false;
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        /// <summary>
        /// The resume handler is attached while the page is visible and detached in OnDisappearing,
        /// so a resume reloads data only for the page on screen.
        /// </summary>
        protected override void OnAppearing()
        {
            (Xamarin.Forms.Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;
            GetData();
        }

        private void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            GetData();
        }

        protected override void OnDisappearing()
        {
            (Xamarin.Forms.Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
        }

        private void collectStudents_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                if (e != null)
                {
                    // The cast yields null if the current item is not a CardSummary, or when the
                    // carousel has no current item; then nothing is loaded.
                    CardSummary item = e.CurrentItem as CardSummary;
                    if (item != null)
                    {
                        GetStudentHomeworks(item.StudentID);
                    }
                }
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                // Offline, clearing the binding context empties the list so it does not show the
                // previous child's homework.
                ListViewHomeworks.BindingContext = null;
            }
        }

        private void GetData()
        {
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                var deviceId = Xamarin.Essentials.Preferences.Get("device_id", "");
                // With no stored device id, the carousel is left as it was and no cards are
                // requested. A failed request leaves it as it was too, and is told like a lost
                // connection.
                if (!string.IsNullOrEmpty(deviceId))
                {
                    try
                    {
                        var cards = GetCardSummary(deviceId);
                        collectStudents.ItemsSource = cards;
                    }
                    catch (Exception)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                    }
                }
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        private void GetStudentHomeworks(string studentID)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("", Acr.UserDialogs.MaskType.Black);
            HomeWorkViewModel data = null;
            var loading = Task.Run(async () =>
            {
                data = await new HomeWorkViewModel().LoadData(studentID);
            }).ContinueWith(result => {
                // ContinueWith runs off the UI thread, so binding and visibility changes are
                // marshalled back to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ListViewHomeworks.BindingContext = data;
                    // data is only null here if LoadData returned null or threw, since
                    // ContinueWith runs whether or not the task faulted; it then counts as empty.
                    if (data?.HomeworkGroups.Count > 0)
                    {
                        ListViewHomeworks.BindingContext = data;
                        ListViewHomeworks.IsVisible = true;
                        stkDisplayInfo.IsVisible = false;
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    }
                    else
                    {
                        // An empty or missing group list shows the no-homework message in place of
                        // the list.
                        lblDisplayInfo.Text = "ไม่มีข้อมูลการบ้าน";
                        ListViewHomeworks.IsVisible = false;
                        stkDisplayInfo.IsVisible = true;
                    }
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                });
            });
            // On the first load only, this waits until the background task has finished, so the
            // first call blocks the calling thread until LoadData completes or fails.
            if (isFirstLoad)
            {
                loading.Wait();
            }

            isFirstLoad = false;
        }

        public List<CardSummary> GetCardSummary(string deviceId)
        {
            return PaymentApi.GetCardSummary(deviceId);
        }
    }
}
