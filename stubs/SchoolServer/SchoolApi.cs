// Stand-in for the school's mobile API server (not reachable here): answers the routes the app calls from data.json.
using System.Globalization;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace SchoolServer;

public static class SchoolApi
{
    static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = null };
    static readonly string[] Days = { "อาทิตย์", "จันทร์", "อังคาร", "พุธ", "พฤหัสบดี", "ศุกร์", "เสาร์" };
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // Starts an independent server (fresh copy of data.json) on 127.0.0.1:port (0 = free port); returns the API base URL.
    public static string Start(int port = 0)
    {
        var app = Build($"http://127.0.0.1:{port}");
        app.StartAsync().Wait();
        var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        return address.TrimEnd('/') + "/v1/mobile/api/";
    }

    public static WebApplication Build(string url)
    {
        var data = JsonSerializer.Deserialize<SchoolData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")), Json);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton<IHostLifetime, NoLifetime>(); // leave Ctrl+C / SIGTERM to the hosting process
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var api = app.MapGroup("/v1/mobile/api");

        List<Student> StudentsOf(string deviceId) =>
            data.Parents.FirstOrDefault(p => deviceId != null && p.DeviceIds.Contains(deviceId))?.Students ?? new List<Student>();
        bool Known(string studentId) => data.Parents.Any(p => p.Students.Any(s => s.StudentID == studentId));
        object Note(Notification n) => new { n.ID, n.Header, n.Message, PushDateTime = Iso(At(n.DaysAgo, n.Time)), n.HasRead };

        api.MapGet("/parentvirtualcards/{deviceId?}", (string deviceId) =>
        {
            var parent = data.Parents.FirstOrDefault(p => deviceId != null && p.DeviceIds.Contains(deviceId));
            return StudentsOf(deviceId).Select(s => new
            {
                s.StudentID, StudentFirstNameThai = s.FirstNameThai, StudentFullNameThai = s.FirstNameThai + " " + s.LastNameThai,
                parent.ParentNameThai, parent.ParentMobileNumber
            }).ToList();
        });

        api.MapGet("/payments/cardsummary/{deviceId?}", (string deviceId) => StudentsOf(deviceId).Select(s => new
        {
            s.StudentID, s.FirstNameThai, s.LastNameThai, s.ClassName, s.LecturerNameThai, RemainingAmount = s.Balance
        }).ToList());

        api.MapGet("/payments/cardtransactions/{studentId?}", (string studentId) => data.Transactions
            .Where(t => t.StudentID == studentId).OrderByDescending(t => At(t.DaysAgo, t.Time))
            .Select(t => new
            {
                TransactionDateTime = Iso(At(t.DaysAgo, t.Time)), t.MerchantName,
                TotalAmount = t.SaleDetals.Count > 0 ? -t.SaleDetals.Sum(d => d.ProductAmount) : t.Amount,
                SaleDetals = t.SaleDetals.Select(d => new { d.ProductName, d.Quantity, d.ProductAmount }).ToList()
            }).ToList());

        api.MapGet("/studentclassschedules/{studentId?}", (string studentId) => data.ClassSchedules
            .Where(c => c.StudentID == studentId)
            .OrderBy(c => Array.IndexOf(Days, c.ClassDay)).ThenBy(c => c.StartTime, StringComparer.Ordinal)
            .Select(c => new { c.ClassDay, c.StartTime, c.StopTime, c.SubjectCode, c.SubjectName }).ToList());

        api.MapGet("/studenthomeworkassignments/{studentId?}", (string studentId) => data.Homework
            .Where(h => h.StudentID == studentId).OrderBy(h => h.DaysAgo)
            .Select(h => new
            {
                AssignDate = Iso(At(h.DaysAgo, null)), DueDate = Iso(At(h.DaysAgo - h.DueInDays, null)),
                h.SubjectName, h.LecturerNameThai, h.HomeworkText
            }).ToList());

        api.MapGet("/studentcheckedinviews/{monthDate}/{studentId?}", (string monthDate, string studentId) =>
        {
            if (!DateTime.TryParseExact(monthDate, "yyyy-MM-dd", Inv, DateTimeStyles.None, out var month))
                return Results.BadRequest();
            var list = new List<object>();
            if (!Known(studentId)) return Results.Ok(list);
            var rule = data.CheckInRule;
            for (var day = new DateTime(month.Year, month.Month, 1); day.Month == month.Month && day <= DateTime.Today; day = day.AddDays(1))
            {
                if (day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) continue;
                if (data.Absences.Any(a => a.StudentID == studentId && SchoolDay(At(a.DaysAgo, null)) == day)) continue;
                list.Add(CheckIn(day, "เข้าโรงเรียน", rule.ArriveFrom, rule.ArriveTo, studentId + "/in"));
                list.Add(CheckIn(day, "ออกจากโรงเรียน", rule.LeaveFrom, rule.LeaveTo, studentId + "/out"));
            }
            return Results.Ok(list);
        });

        api.MapGet("/calendars", () => data.CalendarEvents
            .OrderBy(e => e.DaysFromToday).ThenBy(e => e.Time ?? "", StringComparer.Ordinal)
            .Select(e => new
            {
                StartDate = At(-e.DaysFromToday, null).ToString("yyyy-MM-dd", Inv),
                StartDateTime = e.Time == null ? null : Iso(At(-e.DaysFromToday, e.Time)),
                e.EventName, e.EventDescription
            }).ToList());

        api.MapGet("/pushnotifications/{deviceId?}", (string deviceId) =>
        {
            lock (data) return data.Notifications.Where(n => deviceId != null && n.DeviceId == deviceId)
                .OrderByDescending(n => At(n.DaysAgo, n.Time)).Select(Note).ToList();
        });

        api.MapPost("/pushnotifications/{id?}", (string id) =>
        {
            lock (data)
            {
                var n = int.TryParse(id, NumberStyles.None, Inv, out var nid) ? data.Notifications.FirstOrDefault(x => x.ID == nid) : null;
                if (n == null) return Results.NotFound();
                n.HasRead = true;
                return Results.Ok(Note(n));
            }
        });

        api.MapGet("/pushnotifications/indebted/{deviceId?}", (string deviceId) =>
        {
            var ids = StudentsOf(deviceId).Select(s => s.StudentID).ToList();
            return data.Debts.Count(d => !d.Paid && ids.Contains(d.StudentID));
        });

        api.MapGet("/configurations/maxotp", () => data.Config.MaxOtpPerDay);
        api.MapGet("/configurations/schoollogo", () => Results.Text(data.Config.SchoolLogoUrl));
        api.MapGet("/configurations/announcementurl", () => Results.Text(data.Config.AnnouncementUrl));
        api.MapGet("/configurations/activityurl", () => Results.Text(data.Config.ActivityUrl));
        return app;
    }

    static DateTime At(int daysAgo, string time) =>
        DateTime.Today.AddDays(-daysAgo) + (time == null ? TimeSpan.Zero : TimeSpan.ParseExact(time, "hh\\:mm", Inv));

    // An absence that would fall on a weekend moves back to the Friday before, so it always shows.
    static DateTime SchoolDay(DateTime d) => d.DayOfWeek switch { DayOfWeek.Saturday => d.AddDays(-1), DayOfWeek.Sunday => d.AddDays(-2), _ => d };

    static string Iso(DateTime d) => d.ToString("yyyy-MM-dd'T'HH:mm:ss", Inv);

    // A time in [from, to] picked deterministically from the day and the key (student id + event).
    static object CheckIn(DateTime day, string eventName, string from, string to, string key)
    {
        int h = day.Year * 10000 + day.Month * 100 + day.Day;
        foreach (var c in key) h = unchecked(h * 31 + c);
        var start = TimeSpan.ParseExact(from, "hh\\:mm", Inv);
        var span = (int)(TimeSpan.ParseExact(to, "hh\\:mm", Inv) - start).TotalMinutes + 1;
        var time = start + TimeSpan.FromMinutes((h & 0x7fffffff) % span);
        return new { CheckedDate = Iso(day), EventName = eventName, EventDescription = "เวลา " + time.ToString("hh\\:mm", Inv) + " น." };
    }

    sealed class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}

public class SchoolData
{
    public Config Config { get; set; }
    public List<Parent> Parents { get; set; } = new();
    public List<Transaction> Transactions { get; set; } = new();
    public List<ClassSchedule> ClassSchedules { get; set; } = new();
    public List<Homework> Homework { get; set; } = new();
    public CheckInRule CheckInRule { get; set; }
    public List<Absence> Absences { get; set; } = new();
    public List<CalendarEvent> CalendarEvents { get; set; } = new();
    public List<Notification> Notifications { get; set; } = new();
    public List<Debt> Debts { get; set; } = new();
}

public class Config { public int MaxOtpPerDay { get; set; } public string SchoolLogoUrl { get; set; } public string AnnouncementUrl { get; set; } public string ActivityUrl { get; set; } }
public class Parent { public string ParentNameThai { get; set; } public string ParentMobileNumber { get; set; } public List<string> DeviceIds { get; set; } = new(); public List<Student> Students { get; set; } = new(); }
public class Student { public string StudentID { get; set; } public string FirstNameThai { get; set; } public string LastNameThai { get; set; } public string ClassName { get; set; } public string LecturerNameThai { get; set; } public decimal Balance { get; set; } }
public class Transaction { public string StudentID { get; set; } public int DaysAgo { get; set; } public string Time { get; set; } public string MerchantName { get; set; } public decimal Amount { get; set; } public List<SaleDetail> SaleDetals { get; set; } = new(); }
public class SaleDetail { public string ProductName { get; set; } public int Quantity { get; set; } public decimal ProductAmount { get; set; } }
public class ClassSchedule { public string StudentID { get; set; } public string ClassDay { get; set; } public string StartTime { get; set; } public string StopTime { get; set; } public string SubjectCode { get; set; } public string SubjectName { get; set; } }
public class Homework { public string StudentID { get; set; } public int DaysAgo { get; set; } public int DueInDays { get; set; } public string SubjectName { get; set; } public string LecturerNameThai { get; set; } public string HomeworkText { get; set; } }
public class CheckInRule { public string ArriveFrom { get; set; } public string ArriveTo { get; set; } public string LeaveFrom { get; set; } public string LeaveTo { get; set; } }
public class Absence { public string StudentID { get; set; } public int DaysAgo { get; set; } }
public class CalendarEvent { public int DaysFromToday { get; set; } public string Time { get; set; } public string EventName { get; set; } public string EventDescription { get; set; } }
public class Notification { public int ID { get; set; } public string DeviceId { get; set; } public string Header { get; set; } public string Message { get; set; } public int DaysAgo { get; set; } public string Time { get; set; } public bool HasRead { get; set; } }
public class Debt { public string StudentID { get; set; } public string Description { get; set; } public decimal Amount { get; set; } public bool Paid { get; set; } }
