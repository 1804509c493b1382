/*
 * One student's card balance with the display strings a page binds to; each string is rebuilt from
 * the stored fields on every read, so it always matches them.
 */
namespace MelnoFen.Models
{
    public class CardSummary
    {
        public string StudentID { get; set; }
        public string FirstNameThai { get; set; }
        public string LastNameThai { get; set; }
        public string ClassName { get; set; }
        public string LecturerNameThai { get; set; }
        public decimal RemainingAmount { get; set; }

        public string StudentFullNameNoID => string.Format("{0} {1}", FirstNameThai, LastNameThai);
        public string StudentFullName => string.Format("{0} {1}", StudentID, StudentFullNameNoID);
        public string StudentIDStr => "รหัสนักเรียน " + StudentID;
        public string ClassNameTitle => "ชั้น " + ClassName;
        public string LecturerStr => "ครูประจำชั้น " + LecturerNameThai;
        /// <summary>
        /// The format groups thousands and always shows two decimals, so 1234.5 becomes 1,234.50
        /// followed by บาท, using the current culture's separators.
        /// </summary>
        public string RemainingAmountStr => RemainingAmount.ToString("#,0.00") + " บาท";
    }
}
