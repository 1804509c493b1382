// Stand-in for the Acr.UserDialogs package (not served here): the phone's dialogs, with only the
// members MelnoFen calls. The default instance shows each alert as a line on the console, the stand-in
// phone's screen.
using System;

namespace Acr.UserDialogs
{
    public enum MaskType { None, Clear, Black, Gradient }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new ConsoleUserDialogs();
    }

    public class ConsoleUserDialogs : IUserDialogs
    {
        public void Alert(string message, string title = null, string okText = null) =>
            Console.WriteLine("[alert] " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + message + " [" + okText + "]");

        // The text screen prints once the page's loads have finished, so a loading mask is never seen.
        public void ShowLoading(string title = null, MaskType? maskType = null) { }

        public void HideLoading() { }
    }
}
