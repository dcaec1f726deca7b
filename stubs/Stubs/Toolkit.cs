// Stand-in for the parts of the NuGet package CommunityToolkit.Maui that the app calls, which the
// registry does not serve here. A toast or snackbar is shown by printing its text on the console,
// which is this machine's screen.
using Microsoft.Maui;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui
{
    public static class Shown
    {
        /// <summary>
        /// The texts shown so far, newest last.
        /// </summary>
        public static List<string> Texts { get; } = new List<string>();

        internal static void Print(string Kind, string Text)
        {
            lock (Texts)
                Texts.Add(Text);
            Console.WriteLine($"[{Kind}] {Text}");
        }
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        Task Show(CancellationToken Token = default);
    }

    public interface ISnackbar
    {
        Task Show(CancellationToken Token = default);
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
        public double CharacterSpacing { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    using CommunityToolkit.Maui.Core;

    public class Toast : IToast
    {
        public string Text { get; private set; }
        public ToastDuration Duration { get; private set; }
        public double TextSize { get; private set; }

        public static IToast Make(string Text, ToastDuration Duration = ToastDuration.Short, double TextSize = 14)
        {
            return new Toast { Text = Text, Duration = Duration, TextSize = TextSize };
        }

        public Task Show(CancellationToken Token = default)
        {
            Shown.Print("toast", Text);
            return Task.CompletedTask;
        }
    }

    public class Snackbar : ISnackbar
    {
        static Snackbar mCurrent;
        DateTime mUntil;

        public string Text { get; private set; }
        public string ActionButtonText { get; private set; }
        public Action Action { get; private set; }
        public TimeSpan Duration { get; private set; }
        public SnackbarOptions Options { get; private set; }

        public static ISnackbar Make(string Message, Action Action = null, string ActionButtonText = "OK", TimeSpan? Duration = null, SnackbarOptions VisualOptions = null)
        {
            return new Snackbar { Text = Message, Action = Action, ActionButtonText = ActionButtonText, Duration = Duration ?? TimeSpan.FromSeconds(3), Options = VisualOptions };
        }

        /// <summary>
        /// True while a snackbar shown before is still on the screen.
        /// </summary>
        public static bool Exists()
        {
            return mCurrent != null && DateTime.Now < mCurrent.mUntil;
        }

        public Task Show(CancellationToken Token = default)
        {
            mUntil = DateTime.Now + Duration;
            mCurrent = this;
            Shown.Print("snackbar", Text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Extensions
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace CommunityToolkit.Maui.ImageSources
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace CommunityToolkit.Maui.Storage
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace CommunityToolkit.Maui.Views
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace CommunityToolkit.Maui.Converters
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
