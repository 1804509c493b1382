/*
 * Reads single configuration values from the configuration endpoint, each method appending a fixed
 * key to the base address. The OTP limit and the logo are awaited and let failures propagate to
 * the caller. The two URL getters block on the request and turn any failure into an empty string.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace MelnoFen.Services
{
    public class ConfigDataApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/configurations/";

        public async Task<int> RequestMaxOTPperDay()
        {
            var client = new HttpClient();
            var uri = UriService + "maxotp";
            // The body must be a bare JSON number; anything else makes deserialization throw.
            var maxOTPperDay = JsonConvert.DeserializeObject<int>(await client.GetStringAsync(uri));
            return maxOTPperDay;
        }

        public async Task<string> GetSchoolLogo()
        {
            var client = new HttpClient();
            var uri = UriService + "schoollogo";
            // The raw body is returned unparsed, so any JSON quoting in it is kept.
            return await client.GetStringAsync(uri);
        }

        public string GetAnnouncementUrl()
        {
            var url = "";
            try
            {
                var client = new HttpClient();
                var uri = UriService + "announcementurl";
                url = client.GetStringAsync(uri).Result;
            }
            catch (Exception)
            {
                // Any exception, including a network or status error wrapped by .Result, leaves
                // the caller with an empty string instead.
                url = "";
            }

            return url;
        }

        /// <summary>
        /// Same contract as GetAnnouncementUrl: "" on any failure.
        /// </summary>
        public string GetActivityUrl()
        {
            var url = "";
            try
            {
                var client = new HttpClient();
                var uri = UriService + "activityurl";
                url = client.GetStringAsync(uri).Result;
            }
            catch (Exception)
            {
                url = "";
            }

            return url;
        }
    }
}
