/*
 * Serves hand-written JSON for one API at a time and checks how each view model turns the items
 * into groups or calendar events keyed by day. It also checks the Thai date converter for a month
 * in each half of the year. Both classes call TestPhone.UseServer in their constructors, which
 * xUnit runs before every test, and each test then points one API's UriService at its own body
 * from TestPhone.Serve. LoadData is awaited through Result, GoogleCalendarViewModel loads in its
 * constructor, and CheckInViewModel returns its events from SetUpCalendarEvents.
 */
using System;
using System.Linq;
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using MelnoFen.ViewModels;
using Xunit;

namespace MelnoFen.Tests
{
    /// <summary>How the view models group what the server sends: several items on one day, items on several days.</summary>
    public class GroupingTests
    {
        public GroupingTests() => TestPhone.UseServer();

        [Fact]
        public void TransactionsGroupByDayInTheOrderSent()
        {
            // Two transactions on one day, listed later time first, then one on the day before.
            PaymentApi.UriService = TestPhone.Serve(@"[
                {""TransactionDateTime"":""2026-12-13T11:30:00"",""MerchantName"":""A"",""TotalAmount"":-42,""SaleDetals"":[]},
                {""TransactionDateTime"":""2026-12-13T07:45:00"",""MerchantName"":""B"",""TotalAmount"":-25,""SaleDetals"":[]},
                {""TransactionDateTime"":""2026-12-12T10:15:00"",""MerchantName"":""C"",""TotalAmount"":500,""SaleDetals"":[]}]");

            var groups = new TransactionViewModel().LoadData("S1").Result.TransactionGroups;

            // Groups follow the order sent, newest day first here, and the year is shown in the
            // Buddhist era: 2026 + 543 = 2569.
            Assert.Equal(new[] { "13 ธ.ค. 2569", "12 ธ.ค. 2569" }, groups.Select(g => g.TransDate));
            // Items keep the order sent inside a group, so A at 11:30 stays before B at 07:45.
            Assert.Equal(new[] { "A", "B" }, groups[0].CardTransItems.Select(t => t.MerchantName));
            Assert.Equal("C", groups[1].CardTransItems.Single().MerchantName);
        }

        [Fact]
        public void ClassSchedulesGroupByDay()
        {
            ClassScheduleApi.UriService = TestPhone.Serve(@"[
                {""ClassDay"":""จันทร์"",""StartTime"":""08:30"",""StopTime"":""09:30"",""SubjectCode"":""M1"",""SubjectName"":""Math""},
                {""ClassDay"":""จันทร์"",""StartTime"":""09:30"",""StopTime"":""10:30"",""SubjectCode"":""T1"",""SubjectName"":""Thai""},
                {""ClassDay"":""อังคาร"",""StartTime"":""08:30"",""StopTime"":""09:30"",""SubjectCode"":""E1"",""SubjectName"":""English""}]");

            var groups = new ClassScheduleViewModel().LoadData("S1").Result.ClassScheduleGroups;

            Assert.Equal(new[] { "วันจันทร์", "วันอังคาร" }, groups.Select(g => g.ClassDateName));
            // SubjectCodeWithName joins code and name with a space, and StartStopTimes joins the
            // two times with a spaced dash.
            Assert.Equal(new[] { "M1 Math", "T1 Thai" }, groups[0].ClassScheduleItems.Select(i => i.SubjectCodeWithName));
            Assert.Equal("08:30 - 09:30", groups[1].ClassScheduleItems.Single().StartStopTimes);
        }

        [Fact]
        public void HomeworkGroupsByAssignDayWithItsCount()
        {
            // Two items on the same day at different hours and one two days earlier, sent out of
            // order.
            HomeworkApi.UriService = TestPhone.Serve(@"[
                {""AssignDate"":""2026-12-13T08:00:00"",""DueDate"":""2026-12-15T00:00:00"",""SubjectName"":""Math""},
                {""AssignDate"":""2026-12-11T09:00:00"",""DueDate"":""2026-12-16T00:00:00"",""SubjectName"":""Science""},
                {""AssignDate"":""2026-12-13T10:00:00"",""DueDate"":""2026-12-20T00:00:00"",""SubjectName"":""Thai""}]");

            var groups = new HomeWorkViewModel().LoadData("S1").Result.HomeworkGroups;

            // Grouping uses the day only, so the 08:00 and 10:00 items share the first group,
            // which comes first because it was sent first.
            Assert.Equal(new[] { "13 ธ.ค. 2569", "11 ธ.ค. 2569" }, groups.Select(g => g.AssignDate));
            // TotalHomework counts each group's items: two, then one.
            Assert.Equal(new[] { "จำนวน 2 วิชา", "จำนวน 1 วิชา" }, groups.Select(g => g.TotalHomework));
            Assert.Equal(new[] { "Math", "Thai" }, groups[0].HomeworkItems.Select(h => h.SubjectName));
        }

    }

    /// <summary>How the calendar view models key events by day: date-only and timed events, several on one day, an unparsable date.</summary>
    public class CalendarGroupingTests
    {
        public CalendarGroupingTests() => TestPhone.UseServer();

        [Fact]
        public void SchoolCalendarPutsDateOnlyAndTimedEventsOnTheirDay()
        {
            CalendarApi.UriService = TestPhone.Serve(@"[
                {""StartDate"":""2026-12-04"",""StartDateTime"":null,""EventName"":""AllDay""},
                {""StartDate"":""2026-12-04"",""StartDateTime"":""2026-12-04T09:30:00"",""EventName"":""Timed""},
                {""StartDate"":""2026-12-10"",""StartDateTime"":""2026-12-10T13:00:00"",""EventName"":""Meeting""},
                {""StartDate"":""soon"",""StartDateTime"":null,""EventName"":""Unparsable""}]");

            // The view model loads its events in the constructor, with no separate call.
            var events = new GoogleCalendarViewModel().Events;

            // Three keys: the 4th, the 10th, and DateTime.MinValue for the unparsable date.
            Assert.Equal(3, events.Count);
            // EventCollection compares keys by date only, so the timed 09:30 event lands in the
            // same entry as the all-day one.
            Assert.Equal(new[] { "AllDay", "Timed" }, events[new DateTime(2026, 12, 4)].Cast<EventModel>().Select(e => e.Name));
            Assert.Contains(new DateTime(2026, 12, 10, 13, 0, 0), events.Keys);
            // An unparsable StartDate with no StartDateTime is kept under DateTime.MinValue rather
            // than dropped.
            Assert.Equal("Unparsable", events[DateTime.MinValue].Cast<EventModel>().Single().Name);
        }

        [Fact]
        public void CheckInsGroupByDateAndNothingGivesNoEvents()
        {
            CheckInApi.UriService = TestPhone.Serve(@"[
                {""CheckedDate"":""2026-12-01T00:00:00"",""EventName"":""In"",""EventDescription"":""07:10""},
                {""CheckedDate"":""2026-12-01T00:00:00"",""EventName"":""Out"",""EventDescription"":""15:20""},
                {""CheckedDate"":""2026-12-02T00:00:00"",""EventName"":""In"",""EventDescription"":""07:30""}]");

            var events = new CheckInViewModel().SetUpCalendarEvents(new DateTime(2026, 12, 1), "S1");

            Assert.Equal(2, events.Count);
            Assert.Equal(new[] { "In", "Out" }, events[new DateTime(2026, 12, 1)].Cast<EventModel>().Select(e => e.Name));
            Assert.Equal("07:30", events[new DateTime(2026, 12, 2)].Cast<EventModel>().Single().Description);

            CheckInApi.UriService = TestPhone.Serve("null");
            // A null body yields an empty collection, not null and not an exception.
            Assert.Empty(new CheckInViewModel().SetUpCalendarEvents(new DateTime(2026, 12, 1), "S1"));
        }

        [Fact]
        public void ThaiDatesInEachHalfOfTheYear()
        {
            // Each half of the year is checked in both formats: day, abbreviated month and era
            // year, then full month with era year.
            Assert.Equal("5 มี.ค. 2569", DateTimeThaiConverter.ConvertToThaiStringShort(new DateTime(2026, 3, 5)));
            Assert.Equal("มีนาคม 2569", DateTimeThaiConverter.ConvertToThaiMonthString(new DateTime(2026, 3, 5)));
            Assert.Equal("31 ต.ค. 2569", DateTimeThaiConverter.ConvertToThaiStringShort(new DateTime(2026, 10, 31)));
            Assert.Equal("ตุลาคม 2569", DateTimeThaiConverter.ConvertToThaiMonthString(new DateTime(2026, 10, 31)));
        }
    }
}
