// Stand-in for the push SDK OneSignalSDK.DotNet, a sign-in and push service that is not here: it
// keeps the app id it is initialised with and the phone's push id, and asks no one for permission.
namespace OneSignalSDK.DotNet
{
    public static class OneSignal
    {
        public static string AppID { get; private set; }

        public static NotificationsManager Notifications { get; } = new NotificationsManager();

        public static UserManager User { get; } = new UserManager();

        /// <summary>
        /// Registers this phone with the push service, which gives it its push id.
        /// </summary>
        public static void Initialize(string AppID)
        {
            OneSignal.AppID = AppID;
            User.PushSubscription.Id ??= Guid.NewGuid().ToString();
            Console.WriteLine($"[push] initialised with {AppID}");
        }
    }

    public class NotificationsManager
    {
        /// <summary>
        /// The push service is not here, so no permission is granted.
        /// </summary>
        public Task<bool> RequestPermissionAsync(bool FallbackToSettings)
        {
            return Task.FromResult(false);
        }
    }

    public class UserManager
    {
        public PushSubscription PushSubscription { get; } = new PushSubscription();
    }

    public class PushSubscription
    {
        /// <summary>
        /// This phone's push id; null until the SDK is initialised.
        /// </summary>
        public string Id { get; internal set; }
    }
}

namespace OneSignalSDK.DotNet.Core
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace OneSignalSDK.DotNet.Core.Debug
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
namespace OneSignalSDK.DotNet.Core.Iam
{
    // The app only imports this namespace.
    internal static class Imported
    {
    }
}
