/*
 * A received push notification with display strings for its list: a short Thai date, that date
 * with the time, and a colour that marks whether it has been read.
 */
using System;
using MelnoFen.Helpers;
using Xamarin.Forms;

namespace MelnoFen.Models
{
    public class PushNotificationView
    {
        public int ID { get; set; }
        public string Header { get; set; }
        public string Message { get; set; }
        public DateTime PushDateTime { get; set; }
        public bool HasRead { get; set; }

        public string PushDate => DateTimeThaiConverter.ConvertToThaiStringShort(PushDateTime);
        public string PushDateDetail => string.Format("{0} {1:HH:mm} น.", PushDate, PushDateTime);
        public Color HasReadColor => HasRead ? Color.LightGray : Color.FromHex("#ED145B");
    }
}
