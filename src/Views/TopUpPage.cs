namespace MelnoFen.Views
{
    /// <summary>
    /// Card top-up: PaymentPage's payment portal, opened at its top-up page.
    /// </summary>
    public class TopUpPage : PaymentPage
    {
        public TopUpPage()
        {
            lblTitle.Text = "เติมเงินบัตร";
        }

        protected override string PortalPage => "topup";
    }
}
