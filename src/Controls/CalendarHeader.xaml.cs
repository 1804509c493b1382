/*
 * Defines a data template whose content is declared in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CalendarHeader : Xamarin.Forms.DataTemplate
    {
		public CalendarHeader()
		{
			// Loads the template content declared in the paired XAML file.
			InitializeComponent();
		}
	}
}
