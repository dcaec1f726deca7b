using Newtonsoft.Json;

namespace SolbeTro.Classes
{
    /// <summary>
    /// The settings panel's notifications and the activities it keeps in Activities.json in the
    /// app's data folder.
    /// </summary>
    public static class Api
    {
        static List<Activity> mActivities;

        static string ActivitiesPath
        {
            get { return Path.Combine(FileSystem.AppDataDirectory, "Activities.json"); }
        }

        public class RNotificationPt
        {
            public DateTime StartingDate { get; set; }
            public DateTime EndingDate { get; set; }
            public DateTime Timestamp { get; set; }
            public List<Checkpoint> Checkpoints { get; set; }
        }

        /// <summary>
        /// The activity rows, read from the file on the first call or when Reload is set; this
        /// app's row is there even before anything was saved.
        /// </summary>
        public static ref List<Activity> ReadFolderActivities(bool Reload, bool Save = false)
        {
            if (mActivities == null || Reload)
            {
                mActivities = File.Exists(ActivitiesPath) ? JsonConvert.DeserializeObject<List<Activity>>(File.ReadAllText(ActivitiesPath)) : null;
                mActivities ??= new List<Activity>();
                if (!mActivities.Any(x => x.UIDLine == Globals.AppUID))
                    mActivities.Add(new Activity() { UIDLine = Globals.AppUID });
            }
            if (Save)
                SaveAppActivities();
            return ref mActivities;
        }

        public static void SaveAppActivities()
        {
            File.WriteAllText(ActivitiesPath, JsonConvert.SerializeObject(mActivities));
        }
    }

    public class Activity
    {
        public string UIDLine { get; set; }
        public List<string> Futures { get; set; } = new List<string>();
    }

    public class Checkpoint
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
