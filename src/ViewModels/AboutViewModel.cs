/*
 * Sets the contact page's title and a command that opens the school website in the browser, but
 * only when internet access is available.
 */
using System;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MelnoFen.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            // Without internet access an alert is shown, the title is not set and OpenWebCommand
            // stays null.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                Title = "Contact";

                OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://www.school.example/main/"));
            }
            else
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");

        }

        public ICommand OpenWebCommand { get; }
    }
}
