/*
 * Reads a device's card balances and a student's card transactions as JSON from the payments
 * endpoint, appending a path segment and the id to the base address.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MelnoFen.Models;

namespace MelnoFen.Services
{
    public static class PaymentApi
    {
        internal static string UriService = "https://assistant.school.example/v1/mobile/api/payments/";

        public static List<CardSummary> GetCardSummary(string deviceId)
        {
            var client = new HttpClient();
            var uri = UriService + "cardsummary/" + deviceId;

            // Unlike GetCardTransactions, this call is synchronous: .Result waits for the body,
            // and a failed request arrives wrapped in an AggregateException.
            var cards = JsonConvert.DeserializeObject<List<CardSummary>>(client.GetStringAsync(uri).Result);
            return cards;
        }

        public static async Task<List<CardTransaction>> GetCardTransactions(string studentID)
        {
            var client = new HttpClient();
            var uri = UriService + "cardtransactions/" + studentID;

            return JsonConvert.DeserializeObject<List<CardTransaction>>(await client.GetStringAsync(uri));
        }
    }
}
