/*
 * Drives the school-calendar and check-in calendar pages in the test phone host and checks the
 * Calendar control against a fresh call to the same API the page used. CalendarOf finds the page's
 * one Calendar. TapDay clicks a day button and settles, so the selected-day text and that day's
 * events are on screen before the test reads it.
 */
using System;
using CultureInfo = System.Globalization.CultureInfo;
using System.Linq;
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using Phone;
using Xamarin.Forms;
using Xamarin.Plugin.Calendar.Controls;
using Xunit;

namespace MelnoFen.Tests
{
    public class CalendarPagesTests
    {
        static Calendar CalendarOf(Page page) => PhoneHost.Descendants(page).OfType<Calendar>().Single();

        static void TapDay(Calendar calendar, DateTime day)
        {
            // Trailing '•' marks are trimmed so a marked day still matches its number, e.g. "12•"
            // matches day 12; First takes the first button with that number.
            PhoneHost.Descendants(calendar).OfType<Button>().First(b => b.Text.TrimEnd('•') == day.Day.ToString()).SendClicked();
            // Runs the work queued by the click so the page has updated before the caller asserts.
            PhoneHost.Settle();
        }

        [Fact]
        public void SchoolCalendarShowsEventsOnTheirDaysAndADaysEventsWhenTapped()
        {
            var page = TestPhone.Open(TestPhone.Launch(), "ปฏิทินกิจกรรม");
            var calendar = CalendarOf(page);
            var sent = CalendarApi.GetSchoolGoogleCalendar();
            // Timed events take the date of StartDateTime; date-only events parse StartDate as
            // yyyy-MM-dd with the invariant culture, so the day does not depend on the phone's
            // culture.
            DateTime DayOf(DBCalendarEvent e) => e.StartDateTime?.Date ?? DateTime.ParseExact(e.StartDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);

            // Keys are cut to their date and both sides are sorted, so each day with events must
            // appear exactly once whatever time its key holds.
            Assert.Equal(sent.Select(DayOf).Distinct().OrderBy(d => d), calendar.Events.Keys.Select(k => k.Date).OrderBy(d => d));
            Assert.Contains(DateTimeThaiConverter.ConvertToThaiMonthString(DateTime.Today), TestPhone.Screen(page));

            // First throws unless the served data holds an event in the current month, the month
            // whose name the previous line finds on screen.
            var day = sent.Select(DayOf).First(d => d.Month == DateTime.Today.Month && d.Year == DateTime.Today.Year);
            TapDay(calendar, day);

            Assert.Equal(DateTimeThaiConverter.ConvertToThaiStringShort(day), calendar.SelectedDateText);
            var screen = TestPhone.Screen(page);
            Assert.All(sent.Where(e => DayOf(e) == day), e => Assert.Contains(e.EventName, screen));
        }

        [Fact]
        public void CheckInCalendarShowsTheCurrentStudentsCheckInsAndReloadsOnSwipe()
        {
            TestPhone.Launch();
            ((Button)TestPhone.Tappable(PhoneHost.CurrentPage, "เข้าโรงเรียน")).SendClicked();
            PhoneHost.Settle();
            var page = PhoneHost.CurrentPage;
            var calendar = CalendarOf(page);
            var carousel = page.FindByName<CarouselView>("collectStudents");
            foreach (var student in carousel.ItemsSource.Cast<ParentVirtualCard>())
            {
                carousel.CurrentItem = student;
                PhoneHost.Settle();
                var sent = CheckInApi.GetCheckedInData(DateTime.Now, student.StudentID);
                // Keys are neither sorted nor cut to their date, so they must equal the distinct
                // CheckedDate values exactly and in the order sent.
                Assert.Equal(sent.Select(c => c.CheckedDate).Distinct(), calendar.Events.Keys);

                var day = sent.Last().CheckedDate;
                TapDay(calendar, day);
                Assert.Equal(DateTimeThaiConverter.ConvertToThaiStringShort(day), calendar.SelectedDateText);
                var screen = TestPhone.Screen(page);
                Assert.All(sent.Where(c => c.CheckedDate == day), c => Assert.Contains(c.EventDescription, screen));
            }
        }
    }
}
