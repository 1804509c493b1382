/*
 * Opens the notification list from the flyout and drives it by tapping rows. A tap must open the
 * item's detail and mark it read, and the read state must survive the reload that a sleep and
 * resume bring. Offline, the tap and the resume must each raise the internet alert instead. Listed
 * reads the CollectionView's ItemsSource, and TapRow builds a row from the item template bound to
 * one item and fires its tap gesture.
 */
using System.Collections.Generic;
using System.Linq;
using MelnoFen.Models;
using MelnoFen.Views;
using Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MelnoFen.Tests
{
    public class NotificationTests
    {
        static List<PushNotificationView> Listed(Page page) =>
            ((IEnumerable<PushNotificationView>)page.FindByName<CollectionView>("collectNotify").ItemsSource).ToList();

        static void TapRow(Page page, PushNotificationView item)
        {
            var row = PhoneHost.Realize(page.FindByName<CollectionView>("collectNotify").ItemTemplate, item);
            // Single requires the row to carry exactly one tap recognizer.
            row.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(row);
            PhoneHost.Settle();
        }

        [Fact]
        public void TappingANotificationOpensItsDetailAndMarksItRead()
        {
            var app = TestPhone.Launch();
            var list = TestPhone.Open(app, "การแจ้งเตือน");
            var listed = Listed(list);
            Assert.Equal(new[] { 1, 2, 3 }, listed.Select(n => n.ID).OrderBy(id => id));
            // First throws unless the served list holds at least one unread notification.
            var unread = listed.First(n => !n.HasRead);

            TapRow(list, unread);

            var detail = Assert.IsType<ItemDetailPage>(PhoneHost.CurrentPage);
            var shown = Assert.IsType<PushNotificationView>(detail.BindingContext);
            Assert.Equal(unread.ID, shown.ID);
            Assert.True(shown.HasRead);
            Assert.Contains(unread.Message, TestPhone.Screen(detail));

            detail.Navigation.PopAsync();
            app.SendSleep();
            app.SendResume();
            PhoneHost.Settle();
            // The item is looked up again by ID in the current ItemsSource after the reload.
            var reloaded = Listed(list).Single(n => n.ID == unread.ID);
            Assert.True(reloaded.HasRead);
            Assert.NotEqual(unread.HasReadColor, reloaded.HasReadColor);
        }

        [Fact]
        public void OfflineListAndTapShowTheInternetAlert()
        {
            var app = TestPhone.Launch();
            var list = TestPhone.Open(app, "การแจ้งเตือน");
            var item = Listed(list).First();
            Connectivity.NetworkAccess = NetworkAccess.None;

            TapRow(list, item);
            app.SendResume();

            Assert.Same(list, PhoneHost.CurrentPage);
            // One alert comes from the tap and one from the resume, with no navigation away from
            // the list.
            Assert.Equal(new[] { TestPhone.Offline, TestPhone.Offline }, TestPhone.Dialogs.Alerts);
        }
    }
}
