using MelnoFen.Services;

namespace MelnoFen.Views
{
    /// <summary>
    /// The school's announcements: ActivityPage's WebView and checks, with the announcement URL
    /// from the school's configuration.
    /// </summary>
    public class AnnouncementPage : ActivityPage
    {
        public AnnouncementPage()
        {
            lblTitle.Text = "ประชาสัมพันธ์";
        }

        protected override string GetPageUrl() => new ConfigDataApi().GetAnnouncementUrl();
        protected override string UrlFormat => "{0}";
        protected override string NoPageMessage => "ไม่มีประชาสัมพันธ์";
    }
}
