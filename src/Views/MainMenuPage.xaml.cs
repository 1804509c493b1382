using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage()
        {
            // Each entry pushes a new page of the type in its CommandParameter.
            OpenPageCommand = new Command<Type>(async pageType => await Navigation.PushAsync((Page)Activator.CreateInstance(pageType)));
            InitializeComponent();
            BindingContext = this;
        }

        public ICommand OpenPageCommand { get; }
    }
}
