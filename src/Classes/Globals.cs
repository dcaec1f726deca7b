using SolbeTro.Models;

namespace SolbeTro.Classes
{
    public static class Globals
    {
        public static int SelectedUsers { get; set; }
        public static List<string> Contacts { get; set; } = new List<string>();
        public static int baseWindow { get; set; }

        /// <summary>
        /// This app's id is the phone's serial number.
        /// </summary>
        public static string AppUID
        {
            get { return ApiAccess.SerialNo; }
        }

        public static bool PinIsUserMarker(Marker Pin)
        {
            return Pin.Type == MarkerType.UserMarker;
        }
    }

    /// <summary>
    /// Another user shown on the map; a pin bound to one counts as a user's position.
    /// </summary>
    public class TSUser
    {
    }

    public static class Archivator
    {
        /// <summary>
        /// Deletes the archive files in the app's data folder and returns how many went.
        /// </summary>
        public static int DeleteArchives(object Owner)
        {
            string lFolder = Path.Combine(FileSystem.AppDataDirectory, "Archives");
            if (!Directory.Exists(lFolder))
                return 0;
            string[] lFiles = Directory.GetFiles(lFolder);
            foreach (string lFile in lFiles)
                File.Delete(lFile);
            return lFiles.Length;
        }
    }

    public static class AppSettingsService
    {
        /// <summary>
        /// Deletes TSStorage.json, which App.SaveStorage writes.
        /// </summary>
        public static void DeleteStorage()
        {
            File.Delete(Path.Combine(FileSystem.AppDataDirectory, "Storage", "TSStorage.json"));
        }
    }
}
