using System;
using MelnoFen.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace MelnoFen.Views
{
    public partial class ActivityPage : ContentPage
    {
        ConfigDataApi configApi;
        public ActivityPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                configApi = new ConfigDataApi();
                string activityUrl = configApi.GetActivityUrl();
                Uri uri;

                // Only an absolute http or https address is loaded. A null, empty or relative
                // value, or any other scheme, shows the alert instead.
                if (Uri.TryCreate(activityUrl, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    string devID = Preferences.Get("device_id", "");
                    string urlWithParam = string.Format("{0}?devID={1}", activityUrl, devID);
                    AtvBrowser.Source = urlWithParam;
                }
                else
                {
                    UserDialogs.Instance.Alert("ไม่มีกิจกรรมโรงเรียน", "", "OK");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }

        }

        /// <summary>
        /// The page reloads only when online. Offline, it alerts and then hides any loading
        /// indicator left showing.
        /// </summary>
        private void Handle_OnResumeHandler(Object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                AtvBrowser.Reload();
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                UserDialogs.Instance.HideLoading();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
    }
}
