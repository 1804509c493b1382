/*
 * Shows the school calendar with Thai month names and a short Thai date line for the selected day;
 * the calendar's view model is set only when the page appears with internet access.
 */
using System.Globalization;
using Acr.UserDialogs;
using MelnoFen.Helpers;
using MelnoFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
            // Thai month names in the header.
            CalendarCtrl.Culture = new CultureInfo("th-TH");
        }

        protected override void OnAppearing()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // A new view model replaces the previous one on every appearance with internet;
                // without internet only the alert shows, and the last binding context stays.
                BindingContext = new GoogleCalendarViewModel();

                CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);

                CalendarCtrl.DayTappedCommand = new Command(() =>
                {
                    CalendarCtrl.SelectedDateText = DateTimeThaiConverter.ConvertToThaiStringShort(CalendarCtrl.SelectedDate);
                });
            }
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }
    }
}
