// Stand-in for the phone's device APIs of the Xamarin.Essentials package, whose netstandard build
// throws off a phone: only the members MelnoFen calls. What the phone would open (a page, the dialer,
// a mail, an app link) is written as one line on the console, the stand-in phone's screen.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        // Internet until the phone host (the user's flight mode) or a test switches it off.
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class Preferences
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string Get(string key, string defaultValue) => Read(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public static void Set(string key, string value) { lock (values) values[key] = value; }
        public static void Set(string key, bool value) { lock (values) values[key] = value; }
        public static void Clear() { lock (values) values.Clear(); }

        static T Read<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        // The stand-in phone has a browser, a dialer and a mail app, and no other app.
        static readonly string[] schemes = { "http", "https", "tel", "mailto" };

        public static Task<bool> CanOpenAsync(string uri) =>
            Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out var parsed) && Array.IndexOf(schemes, parsed.Scheme) >= 0);

        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[open] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine("[dialer] " + number);
    }

    public class EmailMessage
    {
        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = new List<string>(to);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("[mail] to " + string.Join(", ", message.To) + ": " + message.Subject);
            return Task.CompletedTask;
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;
        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        // The stand-in phone is an Android phone.
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}
