/*
 * Shows a contact page that loads a remote background image and map page only when internet access
 * is reported, and wires taps to the phone dialer and the email composer.
 */
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MelnoFen.Views
{
    [DesignTimeVisible(false)]
    public partial class ContactPage : ContentPage
    {
        public ContactPage()
        {
            InitializeComponent();

            // Without internet access, the image and web view sources are not set here.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // With caching disabled, the image is downloaded again each time the page is
                // constructed.
                imgBackground.Source = new UriImageSource
                {
                    Uri = new Uri("https://assistant.school.example/connex_bg_contact.png"),
                    CachingEnabled = false
                };

                wvSchoolMap.Source = "https://assistant.school.example/app_contact_map.html";
            }
        }

        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Strips the label's "โทรศัพท์" prefix and surrounding spaces from the text before dialing.
            PhoneDialer.Open(((sender as Label).FormattedText).ToString().Replace("โทรศัพท์", "").Trim());
        }

        void EmailTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Opens a draft with the given subject, an empty body and one recipient.
            Email.ComposeAsync(new EmailMessage("ติดต่อโรงเรียน", "", new string[]{
                "contact@school.example"
            }));
        }
    }
}
