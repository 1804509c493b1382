/*
 * Hosts a WebView that shows the payment portal, chosen by the user's encrypted mobile number and
 * by the page that PortalPage returns, which subclasses can override. OnAppearing builds and loads
 * the portal URL and subscribes to the app's resume event, and OnDisappearing unsubscribes. On
 * each resume the page reloads if the device is online, and an alert is shown if it is offline.
 */
using Acr.UserDialogs;
using MelnoFen.Helpers;
using System;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : ContentPage
    {
        public PaymentPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only scbeasy: links are handed to the system, and the WebView does not load them. Every
        /// other URL is left to the WebView.
        /// </summary>
        private async void Browser1_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("scbeasy:"))
            {
                e.Cancel = true;
                // If no app handles the scbeasy scheme, Android and iOS users are sent to the
                // store listing, and on other platforms nothing opens.
                if (await Launcher.CanOpenAsync("scbeasy://"))
                {
                    await Launcher.OpenAsync(e.Url);
                }
                else
                {
                    if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        await Launcher.OpenAsync("https://play.google.com/store/apps/details?id=com.scb.phone&hl=th");
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        await Launcher.OpenAsync("https://apps.apple.com/th/app/scb-easy/id568388474");
                    }
                }
            }

        }

        // The portal's page to open; TopUpPage opens the same portal at its top-up page.
        protected virtual string PortalPage => "debt";

        /// <summary>
        /// OnDisappearing removes this subscription, so handlers do not build up over repeated
        /// appearances.
        /// </summary>
        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // A missing preference encrypts the empty string, and the Base64 result is
                // URL-encoded so that '+', '/' and '=' come through the query string unchanged.
                string enc_pno = AESCipher.Encrypt(Preferences.Get("mobile_num", ""));
                string key = "YOUR_PAYMENT_GATEWAY_KEY";
                string url = String.Format("https://portal.example/v1/pgw/default.aspx?key={0}&pno={1}&page={2}", key, HttpUtility.UrlEncode(enc_pno), PortalPage);
                Browser1.Source = url;



            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }

        }

        private void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Reload refreshes the page the WebView shows now and does not rebuild the portal
                // URL.
                Browser1.Reload();
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                // Any loading dialog that is open is closed too, so it does not stay up behind the
                // offline alert.
                UserDialogs.Instance.HideLoading();
            }

        }

        protected override void OnDisappearing()
        {
            (Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
        }
    }
}
