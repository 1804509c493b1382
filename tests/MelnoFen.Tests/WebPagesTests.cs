using System.Linq;
using MelnoFen.Services;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace MelnoFen.Tests
{
    public class WebPagesTests
    {
        /// <summary>
        /// Single throws unless the page holds exactly one WebView; a null Source gives null rather
        /// than an exception.
        /// </summary>
        static string Url(Page page) => ((UrlWebViewSource)PhoneHost.Descendants(page).OfType<WebView>().Single().Source)?.Url;

        static void Tap(Page page, string text)
        {
            var view = (View)TestPhone.Tappable(page, text);
            // Fires the view's single tap recognizer the way a real touch would.
            view.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(view);
        }

        [Fact]
        public void ContactPageLoadsTheMapAndDialsMailsAndOpensTheSite()
        {
            var page = TestPhone.Open(TestPhone.Launch(), "ติดต่อโรงเรียน");

            Assert.Equal("https://assistant.school.example/app_contact_map.html", Url(page));
            // Trim drops the surrounding whitespace, such as a trailing line break, from the
            // captured console text.
            Assert.Equal("[dialer] 0-2000-0000", TestPhone.Printed(() => Tap(page, "0-2000-0000")).Trim());
            Assert.Equal("[mail] to contact@school.example: ติดต่อโรงเรียน", TestPhone.Printed(() => Tap(page, "contact@school.example")).Trim());
            Assert.Equal("[browser] https://www.school.example/main/", TestPhone.Printed(() => ((Button)TestPhone.Tappable(page, "เพิ่มเติม")).SendClicked()).Trim());
        }

        [Fact]
        public void AnnouncementAndActivityPagesLoadTheConfiguredUrls()
        {
            var app = TestPhone.Launch();

            Assert.Equal("https://www.school.example/announcement/", Url(TestPhone.Open(app, "ประชาสัมพันธ์")));

            TestPhone.Open(app, "หน้าหลัก");
            ((Button)TestPhone.Tappable(PhoneHost.CurrentPage, "กิจกรรมโรงเรียน")).SendClicked();
            // Settle runs before reading CurrentPage so the button's navigation has finished.
            PhoneHost.Settle();
            Assert.Equal("https://www.school.example/activity/?devID=" + TestPhone.Parent1Device, Url(PhoneHost.CurrentPage));
        }

        [Fact]
        public void NoUrlFromTheServerShowsTheNothingHereAlert()
        {
            var app = TestPhone.Launch();
            // Set after Launch and before Open, so the page's config request reaches the server
            // that returns an empty body.
            ConfigDataApi.UriService = TestPhone.Serve("");

            var page = TestPhone.Open(app, "ประชาสัมพันธ์");

            Assert.Null(PhoneHost.Descendants(page).OfType<WebView>().Single().Source);
            Assert.Equal(new[] { "ไม่มีประชาสัมพันธ์" }, TestPhone.Dialogs.Alerts);
        }

        [Fact]
        public void MagazinePageLoadsTheSiteAndReloadsOnResume()
        {
            var app = TestPhone.Launch();
            ((Button)TestPhone.Tappable(PhoneHost.CurrentPage, "บันทึกการออม")).SendClicked();
            PhoneHost.Settle();
            var page = PhoneHost.CurrentPage;
            Assert.Equal("http://magazine.example/", Url(page));

            var reloads = 0;
            // The handler is attached before SendResume so the reload is counted.
            PhoneHost.Descendants(page).OfType<WebView>().Single().ReloadRequested += (s, e) => reloads++;
            app.SendResume();

            // Exactly one reload per resume.
            Assert.Equal(1, reloads);
        }
    }
}
