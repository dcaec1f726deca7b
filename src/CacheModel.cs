/*
 * Holds the app's saved settings, account data and login list as a plain serializable object.
 * StorageModel writes it to disk as JSON and reads it back, alongside the icon list entries
 * defined here.
 */
using System.Collections.Generic;

namespace SolbeTro
{
    public class CacheModel
    {
        public string ForgotPasswordUrl { get; set; }

        public bool Satellite { get; set; }
        public bool Traffic { get; set; }
        public bool Route { get; set; }
        public bool Fences { get; set; }
        public int PushSettings { get; set; }

        public PushSettingsModel Push { get; set; }

        public AccountObj Account { get; set; }

        public string ApiUrl { get; set; }

        public string UID { get; set; }

        public int MapIconZoom { get; set; }

        public FollowEnum Follow { get; set; } = FollowEnum.FollowOn;

        public bool IsBleTag { get; set; }

        public int BleMode { get; set; }

        public int PowerMode { get; set; }

        public bool AppSettings { get; set; }

        public double Timeout { get; set; }
        public List<LoginDetails> Logins { get; set; }

        /// <summary>
        /// Newtonsoft runs this parameterless constructor before filling properties from JSON, so
        /// any value missing from a saved file keeps these defaults (Timeout 60, IsBleTag true).
        /// </summary>
        public CacheModel()
        {
            IsBleTag = true;
            BleMode = 0;
            PowerMode = 0;
            Timeout = 60;
        }

    }

    public class LoginDetails
    {
        public LoginDetails()
        {

        }

        public LoginDetails(string User, string Pwd)
        {
            Username = User;
            Password = Pwd;
        }

        public string AccountName { get; set; }
        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Anything that turns a login into text shows only its username; AccountName and Password
        /// never appear.
        /// </summary>
        public override string ToString()
        {
            return Username;
        }
    }

    public class IconCache
    {
        public string DeviceIcon { get; set; }
        public string Base64 { get; set; }

        public IconCache()
        {

        }
    }
}
