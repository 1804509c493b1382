/*
 * A page defined wholly by its XAML; the code only loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckInternetPage : ContentPage
    {
        public CheckInternetPage()
        {
            InitializeComponent();
        }
    }
}
