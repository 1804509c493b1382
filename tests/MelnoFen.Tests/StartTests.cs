/*
 * Checks what App shows at start for a registered device, an unknown device and no network, and
 * that each home-page button pushes its page and pops back to the same home page. Launch takes an
 * optional device id. The offline test builds App itself after pointing the host at an unreachable
 * server.
 */
using System.Linq;
using MelnoFen.Views;
using Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MelnoFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void RegisteredDeviceGetsTheFlyoutWithTheParentsNameAndNumber()
        {
            var app = TestPhone.Launch();

            var shell = Assert.IsType<AppShell>(app.MainPage);
            Assert.Equal(FlyoutBehavior.Flyout, shell.FlyoutBehavior);
            // The header template is built with the shell's BindingContext, so its labels show the
            // parent's name and number.
            var header = PhoneHost.Realize(shell.FlyoutHeaderTemplate, shell.BindingContext);
            var texts = PhoneHost.Descendants(header).OfType<Label>().Select(l => l.Text).ToList();
            Assert.Contains("สมชาย ใจดี", texts);
            Assert.Contains("0812345678", texts);
            // Launch stores the registered number in Preferences, where the payment pages read it.
            Assert.Equal("0812345678", Preferences.Get("mobile_num", ""));
            Assert.IsType<MainMenuPage>(PhoneHost.CurrentPage);
        }

        [Fact]
        public void UnknownDeviceStartsWithTheFlyoutDisabledOnTheHomePage()
        {
            var app = TestPhone.Launch("not-a-registered-device");

            Assert.Equal(FlyoutBehavior.Disabled, ((Shell)app.MainPage).FlyoutBehavior);
            Assert.IsType<MainMenuPage>(PhoneHost.CurrentPage);
            Assert.Equal("", Preferences.Get("mobile_num", ""));
        }

        [Fact]
        public void OfflineStartShowsCheckInternetPageWithoutCallingTheServer()
        {
            TestPhone.UseServer();
            // Nothing listens on loopback port 1, so any server call would fail to connect.
            PhoneHost.UseServer("http://127.0.0.1:1/");
            Connectivity.NetworkAccess = NetworkAccess.None;

            var app = new App();

            // Offline, MainPage is a NavigationPage holding CheckInternetPage rather than the
            // shell.
            var navigation = Assert.IsType<NavigationPage>(app.MainPage);
            var page = Assert.IsType<CheckInternetPage>(navigation.CurrentPage);
            Assert.Contains(TestPhone.Offline, TestPhone.Screen(page));
        }

        [Fact]
        public void HomePageEntriesPushTheirPages()
        {
            TestPhone.Launch();
            var home = PhoneHost.CurrentPage;
            var expected = new[]
            {
                ("เข้าโรงเรียน", typeof(AttendClassPage)), ("ตารางเรียน", typeof(ClassSchedulePage)),
                ("การบ้าน", typeof(HomeworkPage)), ("กิจกรรมโรงเรียน", typeof(ActivityPage)), ("บันทึกการออม", typeof(MagazinePage)),
            };

            foreach (var (text, pageType) in expected)
            {
                ((Button)TestPhone.Tappable(home, text)).SendClicked();
                PhoneHost.Settle();
                Assert.IsType(pageType, PhoneHost.CurrentPage);
                // Popping back before the next entry means every button is tapped from the same
                // home page, which Assert.Same checks.
                PhoneHost.CurrentPage.Navigation.PopAsync();
                PhoneHost.Settle();
                Assert.Same(home, PhoneHost.CurrentPage);
            }
        }
    }
}
