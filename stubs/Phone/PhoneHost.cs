// Stand-in for the phone: does what the phone's OS and Xamarin.Forms' platform do at launch, and the
// renderer's part that the pages rely on (a carousel shows its first card).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelnoFen;
using MelnoFen.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public static class PhoneHost
    {
        public static HeadlessPlatform Platform { get; private set; }

        /// <summary>
        /// Sets up the headless platform and points every service at the school server:
        /// <paramref name="apiBase"/>, else MELNOFEN_SERVER, else the stand-in server in-process.
        /// </summary>
        public static void Setup(string apiBase = null)
        {
            if (Platform == null)
            {
                Device.PlatformServices = Platform = new HeadlessPlatform();
                DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            }
            apiBase = apiBase ?? Environment.GetEnvironmentVariable("MELNOFEN_SERVER");
            UseServer(string.IsNullOrEmpty(apiBase) ? SchoolServer.SchoolApi.Start() : apiBase);
            if (Environment.GetEnvironmentVariable("MELNOFEN_NETWORK") == "off")
                Connectivity.NetworkAccess = NetworkAccess.None;
        }

        public static void UseServer(string apiBase)
        {
            if (!apiBase.EndsWith("/"))
                apiBase += "/";
            CalendarApi.UriService = apiBase + "calendars/";
            CheckInApi.UriService = apiBase + "studentcheckedinviews/";
            ClassScheduleApi.UriService = apiBase + "studentclassschedules/";
            ConfigDataApi.UriService = apiBase + "configurations/";
            HomeworkApi.UriService = apiBase + "studenthomeworkassignments/";
            NotificationApi.UriService = apiBase + "pushnotifications/";
            PaymentApi.UriService = apiBase + "payments/";
            VirtualCardApi.UriService = apiBase + "parentvirtualcards/";
        }

        /// <summary>What the phone does when the user opens the app.</summary>
        public static App Launch()
        {
            var app = new App();
            app.SendStart();
            app.MainPage.SendAppearing();
            Settle();
            return app;
        }

        /// <summary>The page on screen: the top of the current navigation stack.</summary>
        public static Page CurrentPage
        {
            get
            {
                var main = Application.Current.MainPage;
                if (main is Shell shell)
                {
                    var section = shell.CurrentItem.CurrentItem;
                    var stack = section.Stack;
                    return stack.Count > 1 ? stack[stack.Count - 1] : ((IShellContentController)section.CurrentItem).GetOrCreateContent();
                }
                return main is NavigationPage navigation ? navigation.CurrentPage : main;
            }
        }

        /// <summary>
        /// Runs the main thread's queue until the page's background loads have finished, showing
        /// each carousel's first card when it has items and no current card, as a renderer does.
        /// </summary>
        public static void Settle()
        {
            for (int round = 0; round < 20; round++)
            {
                // Shell creates a page, and raises its OnAppearing, when it is first shown.
                var page = CurrentPage;
                Platform.Pump(TimeSpan.FromMilliseconds(300));
                var changed = false;
                foreach (var carousel in Descendants(page).OfType<CarouselView>())
                {
                    var items = carousel.ItemsSource?.Cast<object>().ToList();
                    if (items != null && items.Count > 0 && !items.Contains(carousel.CurrentItem))
                    {
                        carousel.CurrentItem = items[0];
                        changed = true;
                    }
                }
                if (!changed)
                    return;
            }
        }

        public static IEnumerable<Element> Descendants(Element element)
        {
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var descendant in Descendants(child))
                    yield return descendant;
        }

        /// <summary>A template's content for one item, as a CollectionView, ListView or carousel shows it.</summary>
        public static View Realize(DataTemplate template, object item)
        {
            var content = template.CreateContent();
            var view = content is ViewCell cell ? cell.View : (View)content;
            view.BindingContext = item;
            return view;
        }
    }
}
