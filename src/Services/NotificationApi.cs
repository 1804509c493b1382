/*
 * Talks to the push-notification endpoint for a device: it lists the device's notifications, marks
 * one as read and reads a count from the indebted path. Every call waits synchronously on its HTTP
 * request.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class NotificationApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/pushnotifications/";

        public static List<PushNotificationView> GetPushNotifications(string deviceID)
        {
            var client = new HttpClient();
            var uri = UriService + deviceID;

            var pushs = JsonConvert.DeserializeObject<List<PushNotificationView>>(client.GetStringAsync(uri).Result);
            return pushs;
        }

        public static PushNotificationView SetHasRead(string notifyID)
        {

            PushNotificationView result = null;

            var client = new HttpClient();
            var uri = UriService + notifyID;

            // The body is the id serialized as a quoted JSON string, and the same id is also the
            // last path segment.
            var strBody = JsonConvert.SerializeObject(notifyID);
            var httpContent = new StringContent(strBody, Encoding.UTF8, "application/json");

            var response = client.PostAsync(uri, httpContent).Result;

            // A non-success status returns null rather than throwing, unlike the GET methods here.
            if (response.IsSuccessStatusCode)
            {
                result = JsonConvert.DeserializeObject<PushNotificationView>(response.Content.ReadAsStringAsync().Result);
            }

            return result;
        }


        public static int GetInDebtCount(string deviceId)
        {
            var client = new HttpClient();
            var uri = UriService + "indebted/" + deviceId;

            // Expects the body to be a bare JSON integer.
            var debtInfo = JsonConvert.DeserializeObject<int>(client.GetStringAsync(uri).Result);
            return debtInfo;
        }
    }
}
