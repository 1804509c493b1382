/*
 * Shows the push notifications for the stored device id in a list and opens a detail page for a
 * tapped entry. Data reloads each time the page appears and on every app resume while the page is
 * visible. The resume subscription is added in OnAppearing and removed in OnDisappearing. Without
 * internet access, both loading and navigation show an alert instead.
 */
using System;
using System.ComponentModel;
using MelnoFen.Models;
using Xamarin.Forms;
using MelnoFen.Services;
using System.Collections.Generic;

using Acr.UserDialogs;
using Xamarin.Essentials;

namespace MelnoFen.Views
{
    [DesignTimeVisible(false)]
    public partial class ItemsPage : ContentPage
	{
		
		public ItemsPage()
		{
			InitializeComponent();
			
		}

        async void OnItemSelected(object sender, EventArgs args)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // The sender is taken to be the tapped StackLayout. The text of its Label named
                // NotifyID becomes the id passed to the detail page.
                var notifyId = (sender as StackLayout).FindByName<Label>("NotifyID").Text;
                await Navigation.PushAsync(new ItemDetailPage(notifyId));
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }
       
        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;
            GetData();
        }
        private List<PushNotificationView> GetPushNotifications(string deviceID)
        {
            return NotificationApi.GetPushNotifications(deviceID);
        }
        private List<ParentVirtualCard> GetStudents(string deviceId)
        {
            return StudentInfoApi.GetStudents(deviceId);
        }
        void GetData()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
             
                // If no device id was ever stored, this yields an empty string, which is passed to
                // the API unchanged.
                string devid = Preferences.Get("device_id", "");
                var notifications = GetPushNotifications(devid);
                collectNotify.ItemsSource = notifications;



                // Caching is disabled, so the background image is fetched again on every load.
                imgBackground.Source = new UriImageSource { CachingEnabled = false, Uri = new Uri("https://assistant.school.example/connex_bg_ann.png") };
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                // Dismisses any loading indicator left open, since GetData itself never shows one.
                UserDialogs.Instance.HideLoading();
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
