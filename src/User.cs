/*
 * Keeps the signed-in user's session, credentials, device list and fence data in one lazily
 * created object, persisted as JSON through App.Save and App.Load. The first access to Instance
 * loads it from disk. It then either clears a session that has gone 12 hours without an update, or
 * rebuilds the device list from the saved DeviceResponse. SetDetails, UpdateAccount, UpdateDevices
 * and Clear(true) change state and then save through Instance. Devices and Fences are not
 * persisted and are rebuilt at runtime. The static text properties read display strings from the
 * current Account and return null when no account is loaded; two of them fall back to fixed
 * English messages.
 */
using System;
using System.Linq;

using Newtonsoft.Json;

namespace SolbeTro
{
    public class User
    {
        
        /// <summary>
        /// The last raw fence text passed to UpdateFences, kept for change detection. As a private
        /// field it is not serialized, so it starts null after every load.
        /// </summary>
        private string rawFenceText;
        /// <summary>
        /// Raised only from UpdateFences.
        /// </summary>
        public event EventHandler FencesChanged;

        /// <summary>
        /// Use this field to persist user information to be loaded across app launches
        /// </summary>
        private const string instancePersistanceName = "UserInfo";
        /// <summary>
        /// The singleton instance of this User class
        /// </summary>
        private static User instance;

        /// <summary>
        /// Id when registered with OneSignal
        /// </summary>
        public string PlayerUserID { get; set; }

        /// <summary>
        /// Token when registered with OneSignal
        /// </summary>
        public string PlayerToken { get; set; }

        /// <summary>
        /// Push settings from GardaRix.  Sound / Vibrate / Flash etc
        /// </summary>
 
        public int PushSettings { get; set; }

        /// <summary>
        /// True if logged into the server correctly
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                
                    // All four conditions must hold. Clear sets Account and DeviceResponse to
                    // null, so this is false after any clear.
                    return Account!=null &&!string.IsNullOrEmpty(Account.SessionID) && !string.IsNullOrEmpty(EmailAddress) && DeviceResponse != null;
                
            }
        }

        /// <summary>
        /// Account response picked up from the site. This is since the user may change the information on the site while this software is not running
        /// </summary>
        public AccountObj Account { get; set; }


        /// <summary>
        /// Remember password?
        /// </summary>

        public bool RememberPassword { get; set; }

        /// <summary>
        /// Email address used to log into the server
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Password used to log in
        /// </summary>
        public string Password { get; set; }


        /// <summary>
        /// Last update from the server
        /// </summary>
        public DateTime? LastUpdateUtc { get; set; }


        public DateTime LastFenceUpdateUtc { get; set; }

        /// <summary>
        /// The login response which doesn't include fences
        /// </summary>
        public DeviceResponse DeviceResponse { get; set; }


        /// <summary>
        /// Not persisted. After a load the constructor supplies an empty collection, and Instance
        /// refills it from DeviceResponse.
        /// </summary>
        [JsonIgnore]
        public CollectionWithSuspend<DeviceItem> Devices { get; private set; }

        [JsonIgnore]
        public Fence[] Fences { get; private set; }

        /// <summary>
        /// Every static text property reads Instance, so the first one used triggers the load from
        /// disk. Each returns null while Account is null.
        /// </summary>
        public static string SearchText
        {
            get
            {
                return Instance?.Account?.SearchText;
            }
        }

        public static string GoogleAPIKeyApp
        {
            get
            {
                return Instance?.Account?.GoogleAPIKeyApp;
            }
        }

        public static string AccountSettingsText
        {
            get
            {
                return Instance?.Account?.AccountSettingsText;
            }
        }

        public static string ChangePasswordText
        {
            get
            {
                return Instance?.Account?.ChangePassword;
            }
        }

        public static string PushSettingsText
        {
            get
            {
                return Instance?.Account?.PushSettingsText;
            }
        }

        public static string OldPasswordText
        {
            get
            {
                return Instance?.Account?.OldPassword;
            }
        }

        public static string NewPasswordText
        {
            get
            {
                return Instance?.Account?.NewPassword;
            }
        }

        public static string ConfirmPasswordText
        {
            get
            {
                return Instance?.Account?.ConfirmPassword;
            }
        }

        public static string ChangePasswordSuccess
        {
            get
            {
                return Instance?.Account?.PasswordChangedSuccessfully;
            }
        }

        public static string ChangePasswordNotMatch
        {
            get
            {
                return Instance?.Account?.TheNewandOldMatch;
            }
        }

        public static string ChangePassword401
        {
            get
            {
                return Instance?.Account?.FailedToChangePassword;
            }
        }

        public static string LogoutText
        {
            get
            {
                return Instance?.Account?.LogoutText;
            }
        }

        public static string SettingsText
        {
            get
            {
                return Instance?.Account?.SettingsText;
            }
        }

        public static string DeviceSettingsText
        {
            get
            {
                return Instance?.Account?.DeviceSettingsText;
            }
        }

        public static string NameText
        {
            get
            {
                return Instance?.Account?.NameText;
            }
        }

        public static string ClipBoardText
        {
            get
            {
                return Instance?.Account?.ClipBoardText;
            }
        }

        public static string DSTText
        {
            get
            {
                return Instance?.Account?.DSTText;
            }
        }

        public static string LowBattTxt
        {
            get
            {
                return Instance?.Account?.LowBattTxt;
            }
        }

        public static string MaxSpeedTxt
        {
            get
            {
                return Instance?.Account?.MaxSpeedTxt;
            }
        }

        public static string NotesTxt
        {
            get
            {
                return Instance?.Account?.NotesTxt;
            }
        }

        public static string AlertCont1Text
        {
            get
            {
                return Instance?.Account?.AlertCont1Text;
            }
        }

        public static string AlertCont2Text
        {
            get
            {
                return Instance?.Account?.AlertCont2Text;
            }
        }

        public static string AlertCont3Text
        {
            get
            {
                return Instance?.Account?.AlertCont3Text;
            }
        }

        public static string SaveText
        {
            get
            {
                return Instance?.Account?.SaveText;
            }
        }

        public static string CommandHeaderText
        {
            get
            {
                return Instance?.Account?.CommandHeaderText;
            }
        }

        public static string SendCommandText
        {
            get
            {
                return Instance?.Account?.SendCommandText;
            }
        }

        public static string ContactText
        {
            get
            {
                return Instance?.Account?.ContactText;
            }
        }

        public static string AllText
        {
            get
            {
                return Instance?.Account?.AllText;
            }
        }

        public static string StSpText
        {
            get
            {
                return Instance?.Account?.StSpText;
            }
        }

        public static string UnitSpeedText
        {
            get
            {
                return Instance?.Account?.UnitSpeedText;
            }
        }

        public static string DateFormatText
        {
            get
            {
                return Instance?.Account?.DateFormatText;
            }
        }

        public static string PasswordPlaceholder
        {
            get
            {
                return Instance?.Account?.PasswordPlaceholder;
            }
        }

        public static string FailToComText
        {
            get
            {
                // Falls back to a fixed English message when the account text is null or empty, so
                // the result is never empty.
                string lResult = Instance?.Account?.FailToComText;

                if (string.IsNullOrEmpty(lResult))
                {
                    lResult = "Failed to communicate with the server.";
                }

                return lResult;

            }
        }

        public static string CommConnected
        {
            get
            {
                // Same fallback as FailToComText, with its own default message.
                string lResult = Instance?.Account?.CommConnected;

                if (string.IsNullOrEmpty(lResult))
                {
                    lResult = "Connected to the server.";
                }

                return lResult;

            }
        }



        public static string AccountSettingsSavedText
        {
            get
            {
                return Instance?.Account?.AccountSettingsSavedText;
            }
        }

        public static string CommandPasswordIncorrectText
        {
            get
            {
                return Instance?.Account?.CommandPasswordIncorrectText;
            }
        }

        public static string CommandSentText
        {
            get
            {
                return Instance?.Account?.CommandSentText;
            }
        }

        public static string SelectCommandText
        {
            get
            {
                return Instance?.Account?.SelectCommandText;
            }
        }

        public static string TimeZoneNumberText
        {
            get
            {
                return Instance?.Account?.TimeZoneNumberText;
            }
        }

        public static string OKText
        {
            get
            {
                return Instance?.Account?.OKText;
            }
        }

        public static string DevSettingsSavedText
        {
            get
            {
                return Instance?.Account?.DevSettingsSavedText;
            }
        }

        public static string AutoArmNoChangeText
        {
            get
            {
                return Instance?.Account?.AutoArmNoChangeText;
            }
        }

        public static string ArmWaitText
        {
            get
            {
                return Instance?.Account?.ArmWaitText;
            }
        }

        public static string TimeOutText
        {
            get
            {
                return Instance?.Account?.TimeOutText;
            }
        }

        public static string FailedSaveDevText
        {
            get
            {
                return Instance?.Account?.FailedSaveDevText;
            }
        }

        public static string FailedSaveAccText
        {
            get
            {
                return Instance?.Account?.FailedSaveAccText;
            }
        }

        public static string TimeZoneText
        {
            get
            {
                return Instance?.Account?.TimeZoneText;
            }
        }

        public static string LangChangeText
        {
            get
            {
                return Instance?.Account?.LangChangeText;
            }
        }

        public static string DMYText
        {
            get
            {
                return Instance?.Account?.DMYText;
            }
        }

        public static string MDYText
        {
            get
            {
                return Instance?.Account?.MDYText;
            }
        }

        public static string OnText
        {
            get
            {
                return Instance?.Account?.OnText;
            }
        }

        public static string OffText
        {
            get
            {
                return Instance?.Account?.OffText;
            }
        }

        public static string ConfirmDisarm
        {
            get
            {
                return Instance?.Account?.ConfirmDisarm;
            }
        }

        public static string ConfirmArm
        {
            get
            {
                return Instance?.Account?.ConfirmArm;
            }
        }

        public static string Yes
        {
            get
            {
                return Instance?.Account?.Yes;
            }
        }

        public static string No
        {
            get
            {
                return Instance?.Account?.No;
            }
        }

        public static string EnterContactPlaceholder
        {
            get
            {
                return Instance?.Account?.EnterContactPlaceholder;
            }
        }





        /// <summary>
        /// True if we haven't updated from the server in more than 12 hours
        /// </summary>
        private bool ShouldBeLoggedOut
        {
            // Math.Abs means a LastUpdateUtc more than 12 hours in the future also counts. For
            // example, an update 13 hours ago gives 13 >= 12, which is true; one 11.5 hours ago is
            // false. A null time gives false.
            get
            {
                if (LastUpdateUtc.HasValue)
                {
                    return Math.Abs((DateTime.UtcNow - LastUpdateUtc.Value).TotalHours) >= 12;
                }

                //no update time - give it 12 hours
                return false;
            }
        }

        /// <summary>
        /// Devices and Fences must exist before Clear runs, because Clear calls Devices.Clear().
        /// </summary>
        public User()
        {
            Devices = new CollectionWithSuspend<DeviceItem>();
            Fences = new Fence[0];

            EmailAddress = "";
            Password = "";
            RememberPassword = true;

            // Passing false keeps construction from calling Save. Save reads User.Instance, and
            // during the first Load that would build another User and recurse.
            Clear(false);
        }

        /// <summary>
        /// Clear all information
        /// </summary>
        public void Clear(bool save)
        {
            //username / password are retained... 

            Account = null;
            DeviceResponse = null;

            // EmailAddress is always kept, and Password only while RememberPassword is true.
            // Fences and rawFenceText are left untouched.
            if (!RememberPassword)
            {
                Password = "";
            }

            LastUpdateUtc = null;

            // Empties the list entirely, including the null placeholder item that
            // RefreshAllDevices adds first.
            Devices.Clear();

            if (save)
                Save();
        }

        /// <summary>
        /// Sets the details from the server
        /// </summary>
        public void SetDetails(string emailAddress, string password, bool rememberPassword, AccountObj account, DeviceResponse result)
        {
            EmailAddress = emailAddress;
            // The password is kept in memory, and saved, only when it is to be remembered.
            Password = rememberPassword ? password : "";
            Account = account;
            RememberPassword = rememberPassword;
            DeviceResponse = result;


            // Restarts the 12-hour window checked by ShouldBeLoggedOut.
            LastUpdateUtc = DateTime.UtcNow;

            Save();

            // Devices is not serialized, so saving before the rebuild does not change the saved
            // file.
            RefreshAllDevices();


        }

        /// <summary>
        /// Updates only the Account response - this can happen if the user changes the preferences while the app is running, and we update from the server.
        /// </summary>
        public void UpdateAccount(AccountObj account)
        {
            // Ignored when not logged in, for example after Clear, so no account can be stored
            // without a session.
            if (IsLoggedIn)
            {
                Account = account;
                Save();
            }
        }

        public void UpdateDevices(DeviceResponse result)
        {

            // Set even when result is null, which extends the 12-hour window. That case is not
            // saved.
            LastUpdateUtc = DateTime.UtcNow;


            if (result != null)
            {
                //stuff changed!
                bool changed = false;

                //update what we know...
                foreach (var newDevicePoco in result.Devices)
                {
                    // Matches on dbID among items with a non-null POCO, so the placeholder is
                    // skipped. A match has its data replaced in place; a new device is appended at
                    // the end, unsorted, unlike RefreshAllDevices. Devices missing from the result
                    // stay in the list.
                    var obj = Devices.FirstOrDefault(d => d.DevicePOCO != null && d.DevicePOCO.dbID == newDevicePoco.dbID);
                    if (obj != null)
                    {
                        obj.DevicePOCO = newDevicePoco;
                        changed = true;
                    }
                    else
                    {
                        Devices.Add(new DeviceItem(newDevicePoco));
                        changed = true;
                    }
                }

                // The session ID is updated in memory even when no device changed. It is then
                // written only if changed is true.
                if (Account != null)
                    Account.SessionID = result.SessionID;

                // changed is true whenever result.Devices has at least one entry, so an empty
                // device list means no save.
                if (changed)
                {
                    if (DeviceResponse != null)
                        DeviceResponse.Devices = Devices.Where(d => d.DevicePOCO != null).Select(d => d.DevicePOCO).ToList();
                    Save();
                }
            }

        }

        public void UpdateFences(string rawFenceText, Fence[] fences)
        {
            // Both null only raises the event; nothing is stored.
            if (rawFenceText == null && fences == null)
            {
                if (FencesChanged != null)
                    OnFencesChanged();
                return;
            }
            // Change detection uses only the raw text. Calling twice with the same text raises the
            // event once, and the second fences array is ignored even if it differs.
            if (this.rawFenceText != rawFenceText)
            {
                this.rawFenceText = rawFenceText;
                Fences = fences;
                if (FencesChanged != null)
                    OnFencesChanged();
            }
        }

        protected virtual void OnFencesChanged()
        {
            FencesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshAllDevices()
        {
            try
            {
                // Suspend is paired with Resume in the finally block, so the collection is not
                // left suspended if building the list throws.
                Devices.Suspend();

                Devices.Clear();
                // The list always starts with one DeviceItem(null), followed by the devices sorted
                // by Name.
                Devices.Add(new DeviceItem(null));

                if (DeviceResponse != null)
                {

                    foreach (var device in DeviceResponse.Devices.OrderBy(d => d.Name))
                    {
                        Devices.Add(new DeviceItem(device));
                    }
                }
            }
            finally
            {
                Devices.Resume();
            }
        }




        #region Static Methods
        /// <summary>
        /// The singleton instance of this User class
        /// </summary>
        /// <value>The instance.</value>
        public static User Instance
        {
            get
            {
                if (instance == null)
                {
                    // instance is assigned before Clear(true) runs. Save inside Clear then reads
                    // Instance and gets this object instead of loading again.
                    instance = Load();

                    if (instance.ShouldBeLoggedOut)
                    {
                        //we haven't logged in for more than 12 hours.  Clear the login so we have to re-login.
                        instance.Clear(true);
                    }
                    else
                    {
                        // - for now use the last fence download and devices
                        instance.RefreshAllDevices();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Save this instance to the file
        /// </summary>
        public void Save()
        {
            // Always serializes the singleton, not necessarily the object this is called on.
            Save(User.Instance);
        }

        /// <summary>
        /// Load from the disk
        /// </summary>
        /// <returns>The load.</returns>
        private static User Load()
        {
            try
            {
                var json = App.Load(instancePersistanceName);
                // A missing or empty store gives a fresh User. Any exception, such as malformed
                // JSON, also ends in a fresh User below.
                if (string.IsNullOrEmpty(json))
                    return new User();
                return JsonConvert.DeserializeObject<User>(json);
            }
            catch (Exception ex)
            {
                //assume file not found
            }

            //create a new one
            return new User();

        }

        /// <summary>
        /// Save the specified User
        /// </summary>
        /// <param name="user">User.</param>
        private static void Save(User user)
        {
            // Newtonsoft writes the public instance properties, including the getter-only
            // IsLoggedIn and the Password when one is kept. Devices and Fences are skipped by
            // JsonIgnore.
            var json = JsonConvert.SerializeObject(user);
            App.Save(json);
        }
        #endregion
    }
}
