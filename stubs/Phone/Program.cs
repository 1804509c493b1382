// Stand-in for the phone: launches MelnoFen on the headless platform, prints the screen after each
// step and takes typed touches from standard input, one a line (see README).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Com.OneSignal;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Phone
{
    public static class Program
    {
        public static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Out));
            PhoneHost.Setup();
            var app = PhoneHost.Launch();
            var screen = new Screen();
            Console.Write(screen.Render(PhoneHost.CurrentPage));

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                    break;
                Console.WriteLine("> " + line);
                try
                {
                    if (!Touch(app, screen, line))
                        continue;
                    PhoneHost.Settle();
                }
                catch (Exception e)
                {
                    Console.WriteLine("[app error] " + e.GetBaseException().Message);
                }
                Console.Write(screen.Render(PhoneHost.CurrentPage));
            }
        }

        static List<ShellItem> FlyoutItems(Shell shell) => shell.Items.Where(i => i.Items.Count > 0).ToList();

        /// <summary>Carries out one touch; false when nothing on screen changes.</summary>
        static bool Touch(Application app, Screen screen, string line)
        {
            var space = line.IndexOf(' ');
            var verb = space < 0 ? line : line.Substring(0, space);
            var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            var shell = app.MainPage as Shell;
            switch (verb)
            {
                case "menu":
                    if (shell == null || shell.FlyoutBehavior == FlyoutBehavior.Disabled)
                    {
                        Console.WriteLine("(the flyout menu is disabled)");
                        return false;
                    }
                    var header = PhoneHost.Realize(shell.FlyoutHeaderTemplate, shell.BindingContext);
                    Console.WriteLine(string.Join(" ", PhoneHost.Descendants(header).OfType<Label>().Select(l => l.Text)));
                    var items = FlyoutItems(shell);
                    for (int i = 0; i < items.Count; i++)
                        Console.WriteLine(string.Format("  {0}. {1}", i + 1, items[i].Title));
                    return false;
                case "open":
                    if (shell == null || shell.FlyoutBehavior == FlyoutBehavior.Disabled)
                    {
                        Console.WriteLine("(the flyout menu is disabled)");
                        return false;
                    }
                    shell.CurrentItem = FlyoutItems(shell)[int.Parse(arg) - 1];
                    return true;
                case "tap":
                    var target = screen.FindTappable(arg);
                    if (target is Button button)
                        button.SendClicked();
                    else if (target is View view)
                        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                            tap.SendTapped(view);
                    else
                        Console.WriteLine("(nothing to tap shows \"" + arg + "\")");
                    return target != null;
                case "swipe":
                    var carousel = PhoneHost.Descendants(PhoneHost.CurrentPage).OfType<CarouselView>().First();
                    // This jumps straight to card N, counted from 1, by setting CurrentItem; no
                    // swipe gesture or animation runs as it would on a phone.
                    carousel.CurrentItem = carousel.ItemsSource.Cast<object>().ElementAt(int.Parse(arg) - 1);
                    return true;
                case "back":
                    PhoneHost.CurrentPage.Navigation.PopAsync();
                    return true;
                case "resume":
                    // Sleep and resume fire back to back with no time in the background, unlike a
                    // phone, where OnResume comes only when the user returns.
                    app.SendSleep();
                    app.SendResume();
                    return true;
                case "network":
                    Connectivity.NetworkAccess = arg == "off" ? NetworkAccess.None : NetworkAccess.Internet;
                    Console.WriteLine("(network " + (arg == "off" ? "off" : "on") + ")");
                    return false;
                case "link":
                    var web = PhoneHost.Descendants(PhoneHost.CurrentPage).OfType<WebView>().First();
                    // Only Navigating is raised, with the link as its target; no page loads
                    // afterwards, unlike a WebView on a phone.
                    web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, arg));
                    return false;
                case "push":
                    Console.WriteLine("[notification] " + arg);
                    // Here the received and opened handlers both run at once, as if the user had
                    // tapped the notification the moment it arrived.
                    OneSignal.Current.Deliver(arg);
                    return false;
                default:
                    Console.WriteLine("(touches: menu, open N, tap TEXT, swipe N, back, resume, network off|on, link URL, push TEXT, quit)");
                    return false;
            }
        }
    }
}
