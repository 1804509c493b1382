/*
 * Binds the page to data only when the device reports internet access; offline, it shows an alert
 * and leaves BindingContext unset. One constructor binds a given view model; the other binds what
 * marking a notification as read returns and loads a cached background.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using MelnoFen.ViewModels;
using Xamarin.Essentials;
using Acr.UserDialogs;
using MelnoFen.Services;

namespace MelnoFen.Views
{
    [DesignTimeVisible(false)]
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Stays null when the page is built offline.
        /// </summary>
        ItemDetailViewModel viewModel;
        public ItemDetailPage(ItemDetailViewModel viewModel)
        {
            InitializeComponent();

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                BindingContext = this.viewModel = viewModel;
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        public ItemDetailPage(string notifyId)
        {
            InitializeComponent();

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Whatever SetHasRead returns for this id becomes the binding context.
                var push = NotificationApi.SetHasRead(notifyId);
                BindingContext = push;

                // CachingEnabled lets later opens reuse the downloaded image.
                imgBackground.Source = new UriImageSource { Uri = new Uri("https://images.example/bg_ann_detail.png"), CachingEnabled = true };
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }
    }
}
