// Stand-in for the app's background notification service, an Android service that has no host
// here: it records and prints what it is asked to notify and whether it runs.
namespace SolbeTro.Services
{
    public static class NotificationService
    {
        /// <summary>
        /// What the service was asked to notify, oldest first.
        /// </summary>
        public static List<string> Notified { get; } = new List<string>();

        public static bool IsRunning { get; private set; }

        public static bool IsBound { get; private set; }

        /// <summary>
        /// When the running service stops, if it was asked to go on for a while.
        /// </summary>
        public static DateTime? RunsUntil { get; private set; }

        public static void Start(string Text)
        {
            IsRunning = true;
            Record("start", Text);
        }

        public static Task Notify(string Text)
        {
            Record("notify", Text);
            return Task.CompletedTask;
        }

        public static void Continue(TimeSpan For)
        {
            IsRunning = true;
            RunsUntil = DateTime.Now + For;
            Record("continue", RunsUntil.Value.ToString("s"));
        }

        public static void Bind(bool Bind)
        {
            IsBound = Bind;
            Record(Bind ? "bind" : "unbind", "");
        }

        static void Record(string Kind, string Text)
        {
            lock (Notified)
                Notified.Add(Kind + " " + Text);
            Console.WriteLine($"[service] {Kind} {Text}");
        }
    }
}
