using System;

namespace MelnoFen.Helpers
{
    /// <summary>
    /// Thai month names and Buddhist years (Gregorian year + 543), the same whatever the thread's
    /// culture.
    /// </summary>
    public static class DateTimeThaiConverter
    {
        static readonly string[] monthNames = { "มกราคม", "กุมภาพันธ์", "มีนาคม", "เมษายน", "พฤษภาคม", "มิถุนายน", "กรกฎาคม", "สิงหาคม", "กันยายน", "ตุลาคม", "พฤศจิกายน", "ธันวาคม" };
        static readonly string[] shortMonthNames = { "ม.ค.", "ก.พ.", "มี.ค.", "เม.ย.", "พ.ค.", "มิ.ย.", "ก.ค.", "ส.ค.", "ก.ย.", "ต.ค.", "พ.ย.", "ธ.ค." };

        // e.g. "14 ธ.ค. 2569"
        public static string ConvertToThaiStringShort(DateTime dt)
        {
            return string.Format("{0} {1} {2}", dt.Day, shortMonthNames[dt.Month - 1], dt.Year + 543);
        }

        // e.g. "ธันวาคม 2569"
        public static string ConvertToThaiMonthString(DateTime dt)
        {
            return string.Format("{0} {1}", monthNames[dt.Month - 1], dt.Year + 543);
        }
    }
}
