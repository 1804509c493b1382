/*
 * Loads a web page into AtvBrowser when the page appears, adding the stored device ID as a query
 * parameter, and reloads it when the app resumes. The URL, query format and missing-page message
 * are virtual so a subclass can change them, and the resume handler is attached only while the
 * page is shown.
 */
using System;
using MelnoFen.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace MelnoFen.Views
{
    public partial class ActivityPage : ContentPage
    {
        /// <summary>
        /// Assigned in OnAppearing only when online, so GetPageUrl must not run before that.
        /// </summary>
        ConfigDataApi configApi;
        public ActivityPage()
        {
            InitializeComponent();
        }

        // AnnouncementPage shows the school's announcements through this page's code.
        protected virtual string GetPageUrl() => configApi.GetActivityUrl();
        protected virtual string UrlFormat => "{0}?devID={1}";
        protected virtual string NoPageMessage => "ไม่มีกิจกรรมโรงเรียน";

        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                configApi = new ConfigDataApi();
                string activityUrl = GetPageUrl();
                Uri uri;

                // An empty or relative URL, or any non-http(s) scheme, shows the missing-page
                // alert instead.
                if (Uri.TryCreate(activityUrl, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    string devID = Preferences.Get("device_id", "");
                    string urlWithParam = string.Format(UrlFormat, activityUrl, devID);
                    AtvBrowser.Source = urlWithParam;
                }
                else
                {
                    UserDialogs.Instance.Alert(NoPageMessage, "", "OK");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }

        }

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
            (Application.Current as App).OnResumeHandler -= Handle_OnResumeHandler;
            base.OnDisappearing();
        }
    }
}
