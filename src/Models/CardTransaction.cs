/*
 * One card purchase or top-up with its sale lines, and a day's transactions under a date heading
 * for a grouped list; the computed properties format the time and choose the amount's colour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace MelnoFen.Models
{
    public class CardTransaction
    {
        public DateTime TransactionDateTime { get; set; }
        public string MerchantName { get; set; }
        // Negative for spending, positive for a top-up.
        public decimal TotalAmount { get; set; }
        public List<SaleDetail> SaleDetals { get; set; }

        /// <summary>
        /// HH is the 24-hour clock, so a quarter past two in the afternoon shows as 14:15.
        /// </summary>
        public string TransactionTime => TransactionDateTime.ToString("HH:mm");
        /// <summary>
        /// Zero is not below zero, so a zero amount shows green.
        /// </summary>
        public Color AmountColor => TotalAmount < 0 ? Color.Red : Color.Green;
    }

    public class SaleDetail
    {
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal ProductAmount { get; set; }

        public string ProductNameStr => string.Format("{0} x {1}", ProductName, Quantity);
    }

    public class TransactionGroup
    {
        public string TransDate { get; set; }
        public ObservableCollection<CardTransaction> CardTransItems { get; set; }
    }
}
