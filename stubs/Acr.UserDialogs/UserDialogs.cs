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
        public bool IsLoading { get; private set; }

        public void Alert(string message, string title = null, string okText = null) =>
            Console.WriteLine("[alert] " + (string.IsNullOrEmpty(title) ? "" : title + ": ") + message + " [" + okText + "]");

        // The loading mask only covers the screen while it is up; the text screen has nothing to draw.
        public void ShowLoading(string title = null, MaskType? maskType = null) => IsLoading = true;

        public void HideLoading() => IsLoading = false;
    }
}
