/*
 * Shows a web page in Browser1, loading it when the page appears and reloading it whenever the app
 * resumes, but only if Connectivity reports internet access; otherwise it shows an alert. The
 * resume handler is attached in OnAppearing and detached in OnDisappearing, so reloads happen only
 * while the page is on screen.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;


namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MagazinePage : ContentPage
    {
        public MagazinePage()
        {
            InitializeComponent();

            
        }
        /// <summary>
        /// This runs on every appearance, so the unsubscribe in OnDisappearing is what keeps the
        /// handler from being attached more than once.
        /// </summary>
        protected override void OnAppearing()
        {
            (Application.Current as App).OnResumeHandler += Handle_OnResumeHandler;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {

                Browser1.Source = "http://magazine.example/";
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }

        void Handle_OnResumeHandler(object sender, EventArgs e)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Browser1.Reload();
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
                // When offline, any loading indicator still showing is dismissed along with the
                // alert.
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
