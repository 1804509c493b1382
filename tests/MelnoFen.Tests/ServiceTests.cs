/*
 * Calls services that no page reaches, directly against the test server: configuration values, a
 * device's unpaid-debt count, and the in-memory MockDataStore.
 */
using System.Linq;
using MelnoFen.Models;
using MelnoFen.Services;
using Xunit;

namespace MelnoFen.Tests
{
    /// <summary>The calls that no page makes, against the school server.</summary>
    public class ServiceTests
    {
        public ServiceTests() => TestPhone.UseServer();

        [Fact]
        public void ConfigurationCallsReadTheServersValues()
        {
            var config = new ConfigDataApi();

            Assert.Equal(5, config.RequestMaxOTPperDay().Result);
            Assert.Equal("https://assistant.school.example/logo.png", config.GetSchoolLogo().Result);
        }

        [Fact]
        public void InDebtCountIsTheDevicesUnpaidDebts()
        {
            Assert.Equal(2, NotificationApi.GetInDebtCount(TestPhone.Parent1Device));
            // A device the server does not know gives a count of 0, not an error.
            Assert.Equal(0, NotificationApi.GetInDebtCount("not-a-registered-device"));
        }

        [Fact]
        public void MockDataStoreAddsUpdatesInsertsDeletesAndGets()
        {
            var store = new MockDataStore();
            var first = store.GetItemsAsync().Result.First();

            Assert.True(store.AddItemAsync(new Item { Id = "new", Text = "added" }).Result);
            Assert.True(store.UpdateItemAsync(new Item { Id = first.Id, Text = "changed" }).Result);
            // Updating an unknown Id inserts it and still returns true; deleting a missing Id also
            // returns true.
            Assert.True(store.UpdateItemAsync(new Item { Id = "unknown", Text = "inserted" }).Result);
            Assert.True(store.DeleteItemAsync("new").Result);
            Assert.True(store.DeleteItemAsync("missing").Result);

            // Seven means six items to start: the add and delete of "new" cancel out, the update
            // changes nothing, and the insert adds one.
            Assert.Equal(7, store.GetItemsAsync().Result.Count());
            Assert.Equal("changed", store.GetItemAsync(first.Id).Result.Text);
            Assert.Equal("inserted", store.GetItemAsync("unknown").Result.Text);
            Assert.Null(store.GetItemAsync("new").Result);
        }
    }
}
