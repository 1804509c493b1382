using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public class VirtualCardApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/parentvirtualcards/";

        /// <summary>
        /// One card per student of the parent registered with this device; an unknown device gets
        /// an empty list.
        /// </summary>
        public List<ParentVirtualCard> GetParentVirCards(string deviceID)
        {
            var client = new HttpClient();
            var uri = UriService + deviceID;

            var cards = JsonConvert.DeserializeObject<List<ParentVirtualCard>>(client.GetStringAsync(uri).Result);
            return cards;
        }
    }
}
