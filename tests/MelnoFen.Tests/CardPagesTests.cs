/*
 * Opens the card-carousel pages for transactions, class schedule and homework, checks each against
 * the first student's data, then moves to the second card, which has no data, and checks that the
 * empty-message panel replaces the list. Pages are reached through the flyout with TestPhone.Open
 * or through home buttons with OpenFromHome and Tap. Each step ends with PhoneHost.Settle so
 * bindings and loads finish before the asserts. Two theories break the server: one points
 * PaymentApi at an unreachable address before a resume, the other serves unusable bodies for a
 * first load.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using MelnoFen.ViewModels;
using Phone;
using Xamarin.Forms;
using Xunit;

namespace MelnoFen.Tests
{
    /// <summary>The card carousel pages: the first student's data, then the second's (who has none) after a swipe.</summary>
    public class CardPagesTests
    {
        static Page OpenFromHome(string entry)
        {
            TestPhone.Launch();
            return Tap(entry);
        }

        /// <summary>
        /// The cast throws if the tappable found for the entry is not a Button; the page pushed by
        /// the click is read after Settle.
        /// </summary>
        static Page Tap(string entry)
        {
            ((Button)TestPhone.Tappable(PhoneHost.CurrentPage, entry)).SendClicked();
            PhoneHost.Settle();
            return PhoneHost.CurrentPage;
        }

        static void SwipeToSecondCard(Page page)
        {
            var carousel = page.FindByName<CarouselView>("collectStudents");
            // ElementAt(1) needs at least two cards; setting CurrentItem acts as the swipe.
            carousel.CurrentItem = carousel.ItemsSource.Cast<CardSummary>().ElementAt(1);
            PhoneHost.Settle();
        }

        static void AssertEmptyMessage(Page page, string listName, string message)
        {
            // The empty state needs all three conditions: the list hidden, the info panel shown,
            // and its label holding exactly the given message.
            Assert.False(page.FindByName<ListView>(listName).IsVisible);
            Assert.True(page.FindByName<StackLayout>("stkDisplayInfo").IsVisible);
            Assert.Equal(message, page.FindByName<Label>("lblDisplayInfo").Text);
        }

        [Fact]
        public void TransactionPageShowsTheCurrentCardsTransactionsByDay()
        {
            var page = TestPhone.Open(TestPhone.Launch(), "การใช้บัตร");

            var card = (CardSummary)page.FindByName<CarouselView>("collectStudents").CurrentItem;
            Assert.Equal("S0001", card.StudentID);
            var groups = ((TransactionViewModel)page.FindByName<ListView>("ListViewTrans").BindingContext).TransactionGroups;
            var sent = PaymentApi.GetCardTransactions("S0001").Result;
            // There is one group per distinct calendar day, e.g. three transactions over two days
            // give two groups; the next line checks that no transaction is lost or counted twice.
            Assert.Equal(sent.Select(t => t.TransactionDateTime.Date).Distinct().Count(), groups.Count);
            Assert.Equal(sent.Count, groups.Sum(g => g.CardTransItems.Count));
            // Each group's header is the short Thai date of every item in it.
            Assert.All(groups, g => Assert.All(g.CardTransItems, t => Assert.Equal(g.TransDate, DateTimeThaiConverter.ConvertToThaiStringShort(t.TransactionDateTime))));
            Assert.Contains(card.RemainingAmountStr, TestPhone.Screen(page));

            SwipeToSecondCard(page);

            AssertEmptyMessage(page, "ListViewTrans", "ไม่มีรายการใช้จ่ายล่าสุด");
        }

        [Fact]
        public void ClassSchedulePageShowsTheTimetableByDay()
        {
            var page = OpenFromHome("ตารางเรียน");

            var groups = ((ClassScheduleViewModel)page.FindByName<ListView>("ListViewClassSchedule").BindingContext).ClassScheduleGroups;
            // Five weekday groups in this order, with none for the weekend.
            Assert.Equal(new[] { "วันจันทร์", "วันอังคาร", "วันพุธ", "วันพฤหัสบดี", "วันศุกร์" }, groups.Select(g => g.ClassDateName));
            Assert.Contains("08:30 - 09:30  ค14101 คณิตศาสตร์", TestPhone.Screen(page));

            SwipeToSecondCard(page);

            AssertEmptyMessage(page, "ListViewClassSchedule", "ไม่มีข้อมูลตารางเรียน");
        }

        [Fact]
        public void HomeworkPageShowsHomeworkByAssignDate()
        {
            var page = OpenFromHome("การบ้าน");

            var groups = ((HomeWorkViewModel)page.FindByName<ListView>("ListViewHomeworks").BindingContext).HomeworkGroups;
            var sent = HomeworkApi.LoadHomeworkData("S0001").Result;
            // One group per distinct assign-date text, in the order the server sent them.
            Assert.Equal(sent.Select(h => h.AssignDateStr).Distinct(), groups.Select(g => g.AssignDate));
            Assert.All(groups, g => Assert.Equal(string.Format("จำนวน {0} วิชา", g.HomeworkItems.Count), g.TotalHomework));
            Assert.Contains(sent[0].HomeworkText, TestPhone.Screen(page));

            SwipeToSecondCard(page);

            AssertEmptyMessage(page, "ListViewHomeworks", "ไม่มีข้อมูลการบ้าน");
            // With no card selected the page keeps the same empty message.
            page.FindByName<CarouselView>("collectStudents").CurrentItem = null;
            AssertEmptyMessage(page, "ListViewHomeworks", "ไม่มีข้อมูลการบ้าน");
        }

        [Theory]
        [InlineData("ตารางเรียน")]
        [InlineData("การบ้าน")]
        public void AFailedCardLookupOnResumeIsToldAndKeepsTheCards(string entry)
        {
            var carousel = OpenFromHome(entry).FindByName<CarouselView>("collectStudents");
            var cards = carousel.ItemsSource;
            // Nothing listens on port 1 of the loopback address, so the card lookup on resume
            // fails to connect.
            PaymentApi.UriService = "http://127.0.0.1:1/";

            Application.Current.SendResume();
            PhoneHost.Settle();

            Assert.Contains(TestPhone.Offline, TestPhone.Dialogs.Alerts);
            // Same reference: the failed reload must neither replace nor clear the carousel's
            // cards.
            Assert.Same(cards, carousel.ItemsSource);
        }

        [Theory]
        [InlineData("ตารางเรียน", "ListViewClassSchedule", "ไม่มีข้อมูลตารางเรียน")]
        [InlineData("การบ้าน", "ListViewHomeworks", "ไม่มีข้อมูลการบ้าน")]
        [InlineData("การใช้บัตร", "ListViewTrans", "ไม่มีรายการใช้จ่ายล่าสุด")]
        public void AFailedFirstLoadShowsTheEmptyMessageAndHidesTheLoadingMask(string entry, string listName, string message)
        {
            var app = TestPhone.Launch();
            // A body of null gives no schedule and no homework data.
            ClassScheduleApi.UriService = HomeworkApi.UriService = TestPhone.Serve("null");
            // One body for both payment routes: a card for the summary, a transaction list that does not parse.
            PaymentApi.UriService = TestPhone.Serve(@"[{ ""StudentID"": ""S0001"", ""TransactionDateTime"": ""-"" }]");

            // Task.Run lets a hang end the test through the 30-second wait instead of blocking it;
            // the transactions page opens from the flyout, the others from home buttons.
            var opening = Task.Run(() => entry == "การใช้บัตร" ? TestPhone.Open(app, entry) : Tap(entry));

            Assert.True(opening.Wait(TimeSpan.FromSeconds(30)), "the page hangs");
            AssertEmptyMessage(opening.Result, listName, message);
            // The loading mask must be gone even though the load failed.
            Assert.False(TestPhone.Dialogs.Loading);
        }
    }
}
