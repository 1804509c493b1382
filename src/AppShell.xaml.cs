/*
 * Builds the app shell and decides whether its flyout menu is available. The app's theme is forced
 * to light at startup and set back to light on every system theme change. With internet access, it
 * looks up parent virtual cards for the stored device id, saves the outcome under "registered" and
 * binds the shell to the first card. The flyout is enabled only when a card was found; offline it
 * shows an alert and the flyout stays disabled.
 */
using MelnoFen.Helpers;
using MelnoFen.Models;
using MelnoFen.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MelnoFen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        public AppShell()
        {
            InitializeComponent();


            Xamarin.Forms.Device.SetFlags(new[] { "AppTheme_Experimental" });

            Application.Current.UserAppTheme = OSAppTheme.Light;

            // Change Application's Theme manually 
            Application.Current.RequestedThemeChanged +=
                Current_RequestedThemeChanged;

            // Starts false, so an offline start leaves the flyout disabled.
            bool IsRegistered = false;

            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                // If no device id was ever stored, the empty default is passed to the lookup as
                // is.
                string device_id = Preferences.Get("device_id", "");
                IsRegistered = GetParentVirCard(device_id);
                Preferences.Set("registered", IsRegistered);
            }
			else
			{
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
			

			if (IsRegistered)
            {
                this.FlyoutBehavior = FlyoutBehavior.Flyout;
            }
            else
            {
                this.FlyoutBehavior = FlyoutBehavior.Disabled;
            }



            this.WidthRequest = 50;

        }


        /// <summary>
        /// Every branch sets Light, so any system theme change, dark or not, ends in the light
        /// theme.
        /// </summary>
        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            if (e.RequestedTheme == OSAppTheme.Dark)
            {
                // Reset the theme to the default one
                Application.Current.UserAppTheme = OSAppTheme.Light;
            }

            if (e.RequestedTheme == OSAppTheme.Unspecified)
            {
                // Reset the theme to the default one
                Application.Current.UserAppTheme = OSAppTheme.Light;

            }
            else
            {
                // Reset the theme to the default one
                Application.Current.UserAppTheme = OSAppTheme.Light;
            }
        }

        //Getting Data

        private void GetData()
        {
            // ตรวจสอบการเชื่อมต่ออินเตอร์เน็ต

            // ถ้าเน็ตติด
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                string device_id = Preferences.Get("device_id", "");
				// The result is ignored here, so only the binding context can change; the
				// "registered" preference and the flyout state stay as they are.
				GetParentVirCard(device_id);
			}
            else
            {
                UserDialogs.Instance.Alert("กรุณาตรวจสอบการเชื่อมต่ออินเทอร์เน็ต และลองใหม่อีกครั้ง", "", "OK");
            }
        }



        /// <summary>
        /// Returns true only for a non-null, non-empty list. A null or empty list returns false and
        /// leaves the BindingContext unchanged.
        /// </summary>
        private bool GetParentVirCard(string deviceID)
        {
            bool IsRegistered = false;
            VirtualCardApi virtualCardApi = new VirtualCardApi();
            List<ParentVirtualCard> parentVirtualCards = virtualCardApi.GetParentVirCards(deviceID);

            if (parentVirtualCards != null)
            {
                if (parentVirtualCards.Count() > 0)
                {
                    this.BindingContext = parentVirtualCards.FirstOrDefault();
                    IsRegistered = true;
                }
                else
                {
                    IsRegistered = false;
                }
            }

            return IsRegistered;

        }


    }
}
