using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MelnoFen.Tests
{
    /// <summary>
    /// Records alerts instead of showing them, so tests can assert on the exact messages in order.
    /// </summary>
    public class Dialogs : IUserDialogs
    {
        public readonly List<string> Alerts = new List<string>();
        public bool Loading;
        public void Alert(string message, string title = null, string okText = null) => Alerts.Add(message);
        public void ShowLoading(string title = null, MaskType? maskType = null) => Loading = true;
        public void HideLoading() => Loading = false;
    }

    /// <summary>The stand-in phone as the tests drive it, against one in-process school server.</summary>
    public static class TestPhone
    {
        public const string Parent1Device = "5f0c6f1e-7d2a-4c1b-9e57-2b8a1d3c4e01";
        public const string Offline = "กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง";
        /// <summary>
        /// Started once, when TestPhone is first used, and shared by every test.
        /// </summary>
        public static readonly string Api = SchoolServer.SchoolApi.Start();
        public static Dialogs Dialogs;

        public static void UseServer()
        {
            PhoneHost.Setup(Api);
            Connectivity.NetworkAccess = NetworkAccess.Internet;
            // A new Dialogs on each call starts every test with an empty Alerts list.
            UserDialogs.Instance = Dialogs = new Dialogs();
        }

        public static App Launch(string deviceId = Parent1Device)
        {
            UseServer();
            Preferences.Clear();
            // The app reads this id at launch; with the default it shows up as the devID query
            // value on the activity page.
            Environment.SetEnvironmentVariable("MELNOFEN_PUSH_ID", deviceId);
            return PhoneHost.Launch();
        }

        public static Page Open(App app, string title)
        {
            var shell = (Shell)app.MainPage;
            // First throws if no tab has this exact title.
            shell.CurrentItem = shell.Items.First(i => i.Title == title);
            PhoneHost.Settle();
            return PhoneHost.CurrentPage;
        }

        public static string Screen(Page page) => new Screen().Render(page);

        public static Element Tappable(Page page, string text)
        {
            var screen = new Screen();
            screen.Render(page);
            return screen.FindTappable(text);
        }

        /// <summary>What the stand-ins print on the phone's screen while <paramref name="action"/> runs.</summary>
        public static string Printed(Action action)
        {
            var old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            // The finally restores the previous writer even if the action throws, so later output
            // isn't captured.
            try { action(); }
            finally { Console.SetOut(old); }
            return writer.ToString();
        }

        /// <summary>A server on 127.0.0.1 that answers every request with <paramref name="body"/>.</summary>
        public static string Serve(string body)
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped so HttpListener
            // can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    // No status is set, so each response goes out with HttpListener's default 200;
                    // an empty body sends zero bytes.
                    var bytes = Encoding.UTF8.GetBytes(body);
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return "http://127.0.0.1:" + port + "/";
        }
    }
}
