/*
 * Checks that both payment portal pages load a WebView URL carrying the gateway key, the page name
 * and the stored mobile number in encrypted form. It also checks that a banking-app link is
 * diverted to the store page and that AESCipher reads back a reply it encrypted. DecryptWithKey
 * undoes the encryption on its own with the cipher's private key, so the URL check does not rest
 * on AESCipher.Decrypt.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using MelnoFen.Helpers;
using Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace MelnoFen.Tests
{
    public class PaymentPageTests
    {
        static string DecryptWithKey(string base64)
        {
            // GetRawConstantValue works only while key is a const field; it throws if the field
            // stops being one.
            var hex = (string)typeof(AESCipher).GetField("key", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            var data = Convert.FromBase64String(base64);
            using (var aes = Aes.Create())
            {
                // Each pair of hex digits becomes one key byte, e.g. "0A1B" gives 10 and 27.
                aes.Key = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
                // The first 16 bytes are the IV and the rest is ciphertext, decrypted with the Aes
                // defaults of CBC and PKCS7 padding.
                aes.IV = data.Take(16).ToArray();
                var plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(plain);
            }
        }

        [Theory]
        [InlineData("ยอดค้างชำระ", "debt")]
        [InlineData("เติมเงินบัตร", "topup")]
        public void PortalOpensWithTheEncryptedMobileNumber(string flyoutTitle, string portalPage)
        {
            var page = TestPhone.Open(TestPhone.Launch(), flyoutTitle);

            var url = new Uri(((UrlWebViewSource)page.FindByName<WebView>("Browser1").Source).Url);
            var query = HttpUtility.ParseQueryString(url.Query);
            Assert.Equal("YOUR_PAYMENT_GATEWAY_KEY", query["key"]);
            Assert.Equal(portalPage, query["page"]);
            Assert.Equal(Preferences.Get("mobile_num", ""), DecryptWithKey(query["pno"]));
            Assert.Equal("0812345678", Preferences.Get("mobile_num", ""));
        }

        [Fact]
        public void BankingLinkOpensTheStorePageAndOtherLinksNothing()
        {
            var page = TestPhone.Open(TestPhone.Launch(), "ยอดค้างชำระ");
            var browser = page.FindByName<WebView>("Browser1");

            var bankLink = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, browser.Source, "scbeasy://pay");
            var otherLink = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, browser.Source, "https://portal.example/v1/pgw/next.aspx");
            var bank = TestPhone.Printed(() => browser.SendNavigating(bankLink));
            var other = TestPhone.Printed(() => browser.SendNavigating(otherLink));

            Assert.Equal("[open] https://play.google.com/store/apps/details?id=com.scb.phone&hl=th", bank.Trim());
            // Cancel keeps the WebView from following the banking link once the store page has
            // been opened.
            Assert.True(bankLink.Cancel);
            Assert.Equal("", other);
            Assert.False(otherLink.Cancel);
        }

        [Fact]
        public void CipherReadsBackTheMessageOfAnEncryptedReply()
        {
            // Decrypt yields the text of the msg element, not the whole decrypted reply.
            Assert.Equal("0812345678", AESCipher.Decrypt(AESCipher.Encrypt("<reply><msg>0812345678</msg></reply>")));
        }
    }
}
