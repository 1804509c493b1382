/*
 * Starts the app by forcing en-US culture and the light theme, initialising OneSignal push
 * notifications and choosing the first page from network access. OneSignal's IdsAvailable callback
 * stores the push token and device id in Preferences, and the constructor reads the device id and
 * the "registered" flag from there. When online, GetParentVirCard looks up parent virtual cards
 * for that device, sets the app's BindingContext to the first card and caches its mobile number.
 * OnResume forwards to OnResumeHandler so pages can react when the app comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelnoFen.Views;
using MelnoFen.Helpers;
using Xamarin.Essentials;
using MelnoFen.Services;
using MelnoFen.Models;
using Com.OneSignal.Abstractions;
using Com.OneSignal;
using System.Globalization;

namespace MelnoFen
{
    public partial class App : Application
    {
        /// <summary>
        /// Raised from OnResume with a null sender; stays null until some page assigns a handler.
        /// </summary>
        public EventHandler OnResumeHandler = null;
        
        public App()
        {
            string application_id = "YOUR_ONESIGNAL_APP_ID";

            InitializeComponent();
            // Both cultures are set on the current thread, so number and date formatting there is
            // en-US whatever the device locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            // Enables the experimental app-theme flag that the UserAppTheme assignment below
            // relies on.
            Device.SetFlags(new List<string> { "AppTheme_Experimental" });

            Application.Current.UserAppTheme = OSAppTheme.Light;

            OneSignal.Current.SetLogLevel(LOG_LEVEL.VERBOSE, LOG_LEVEL.NONE);

            // The same id passed to StartInit is stored so that other code can read it back
            // through Preferences.
            Preferences.Set("application_id", application_id);
            
            // On iOS the permission auto-prompt is off and launch URLs do not open in the app;
            // notifications that arrive while the app is in focus are shown as system
            // notifications.
            OneSignal.Current.StartInit(application_id)
            .Settings(new Dictionary<string, bool>
            {
                {
                    IOSSettings.kOSSettingsKeyAutoPrompt, false
                },
                {
                    IOSSettings.kOSSettingsKeyInAppLaunchURL, false
                }
            })
            .InFocusDisplaying(OSInFocusDisplayOption.Notification)
            .HandleNotificationReceived(HandleNotificationReceived)
            .HandleNotificationOpened(HandleNotificationOpened)
            .EndInit();

            OneSignal.Current.RegisterForPushNotifications();
            OneSignal.Current.IdsAvailable(IdsAvailable);

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // Defaults to an empty string when IdsAvailable has not yet stored an id.
                string deviceID = Preferences.Get("device_id", "");
                bool isRegistered = Preferences.Get("registered", false);
                // GetParentVirCard is the left operand, so it runs on every online start, and its
                // BindingContext and mobile_num side effects happen even when "registered" is
                // false.
                if (GetParentVirCard(deviceID) && isRegistered)
                {
                    MainPage = new AppShell();
                }
                else
                {
                    MainPage = new AppShell();
                }
            }
            else
            {
                // Without internet access, the start page is CheckInternetPage wrapped in a
                // NavigationPage.
                MainPage = new NavigationPage(new CheckInternetPage());
            }
        }

        void IdsAvailable(string userID, string pushToken)
        {
            Preferences.Set("push_token", pushToken);
            Preferences.Set("device_id", userID);
        }

        void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            OSNotificationPayload payload = result.notification.payload;
            Dictionary<string, object> additionalData = payload.additionalData;
            string message = payload.body;
            string actionId = result.action.actionID;

            System.Diagnostics.Debug.WriteLine($"Notification opened with text: {message}");

            // Custom data can be absent, so the dictionary is checked for null before any key
            // lookup.
            if (additionalData != null)
            {
                if (additionalData.ContainsKey("discount"))
                {
                    var discount = (string)additionalData["discount"];
                }
            }
            // The button id is logged only when the notification carries one.
            if (actionId != null)
            {
                System.Diagnostics.Debug.WriteLine($"Pressed ButtonId: {actionId}");
            }
        }

        void HandleNotificationReceived(OSNotification notification)
        {
            OSNotificationPayload payload = notification.payload;
            string message = payload.body;
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            OnResumeHandler?.Invoke(null, new EventArgs());
        }

        /// <summary>
        /// Returns true only when the API returns a non-null sequence with at least one card; for
        /// example, null or an empty list gives false and leaves BindingContext unchanged.
        /// </summary>
        bool GetParentVirCard(string deviceID)
        {
            bool isValidate = false;
            var virDetailsApi = new VirtualCardApi();
            var myParentVirCards = virDetailsApi.GetParentVirCards(deviceID);
            if (myParentVirCards != null)
            {
                if (myParentVirCards.Count() > 0)
                {
                    BindingContext = myParentVirCards.FirstOrDefault();
                    isValidate = true;
                    // An already stored mobile number is never overwritten, so only the first
                    // lookup fills it.
                    if (string.IsNullOrEmpty(Preferences.Get("mobile_num", "")))
                    {
                        Preferences.Set("mobile_num", myParentVirCards.FirstOrDefault().ParentMobileNumber);
                    }
                }
                else
                {
                    isValidate = false;
                }
            }
            return isValidate;
        }

    }
}
