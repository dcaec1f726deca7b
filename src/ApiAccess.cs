/*
 * Talks to the tracking server for the app and keeps what the server returns. Login sends the
 * credentials and keeps the account as CurrentLogin. Its session then goes into every call through
 * Call, so the other calls work only after a login. Every call funnels through Send, which posts
 * JSON to ApiUrl plus the call name under a per-call timeout. RefreshDevices merges the answer
 * into the held device list, and StartTracking repeats it on a timer until StopTracking. Failures
 * are written to the in-memory Log by ErrorHandler instead of being thrown.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using Microsoft.Maui.Devices.Sensors;
using Newtonsoft.Json;
using OneSignalSDK.DotNet;

namespace SolbeTro
{
    /// <summary>
    /// The app's client of its tracking server. Every call is a POST of a JSON body to ApiUrl plus
    /// the call's name, carrying the session the login gave; the answer is JSON. A failed call is
    /// reported through ErrorHandler and returns false, null or a failed CMResult.
    /// </summary>
    public class ApiAccess
    {
        /// <summary>
        /// The client's own timeout is off because each request gets its own token from ApiTimeout;
        /// one static client serves all instances.
        /// </summary>
        static readonly HttpClient mClient = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };
        /// <summary>
        /// Replaced on each login, and otherwise changed in place by RefreshDevices so held device
        /// objects survive refreshes.
        /// </summary>
        List<CMDevice> mDevices = new List<CMDevice>();
        /// <summary>
        /// Guarded by a lock in ErrorHandler, since failures can be logged from the background
        /// refresh loop.
        /// </summary>
        List<LogModel> mLog = new List<LogModel>();
        /// <summary>
        /// Cancels the running refresh loop; null while no loop runs.
        /// </summary>
        CancellationTokenSource mTracking;

        public static bool ForceAPIUrl { get; set; }
        public static string SerialNo { get; set; }
        public static bool IsIOSSwipe { get; set; }
        public static string ResourceSource { get; set; } = "SolbeTro.Resources.Images.deviceicons.";

        /// <summary>
        /// Raised after each refresh of the devices, with true when the server answered.
        /// </summary>
        public event EventHandler<bool> DevicesRefreshed;

        public ApiAccess()
        {
            Storage = new StorageModel();
            Cache = new CacheModel();
            ApiUrl = WebHelpers.DefaultUrl;
            // Seconds each request, or icon download, may take before its token cancels it.
            ApiTimeout = 60;
        }

        public CacheModel Cache { get; set; }
        public StorageModel Storage { get; set; }
        public string ApiUrl { get; set; }
        public double ApiTimeout { get; set; }
        public AccountObj CurrentLogin { get; set; }
        public IBle BleAdvertising { get; set; }
        public CMDevice SelectedDevice { get; set; }
        public BaseModel SelectedUnitSpeed { get; set; }
        public BaseModel SelectedDateFormat { get; set; }
        public BaseModel SelectedLanguage { get; set; }
        public IEnumerable<CMDevice> Devices { get { return mDevices; } }
        public List<Fence> Fences { get; set; }
        public Location MapPosition { get; set; }
        public PushSettingsModel PushSettings { get; set; }
        public List<Commands> ActiveCommands { get; set; }
        public IReadOnlyList<LogModel> Log { get { return mLog; } }

        public string DistanceUnits
        {
            get { return CurrentLogin?.DistanceUnits == SolbeTro.DistanceUnits.Kilometers ? "kph" : "mph"; }
        }

        public string DateTimeFormat
        {
            get { return CurrentLogin?.DateFormat == DateFormat.US ? "MM/dd/yyyy HH:mm:ss" : "dd/MM/yyyy HH:mm:ss"; }
        }

        public void ErrorHandler(string Message, LogItemTypeEnum LogType)
        {
            lock (mLog)
            {
                // Timestamps use the phone's local time.
                mLog.Add(new LogModel() { LoggedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), Message = Message, LogType = LogType });
            }
            Console.WriteLine($"[error] {Message}");
        }

        /// <summary>
        /// Sends one call. Returns the answer's text, or null when the server refused it; throws
        /// HttpRequestException or TaskCanceledException when the server cannot be reached.
        /// </summary>
        async Task<string> Send(string Method, object Body)
        {
            using var lTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(ApiTimeout));
            var lContent = new StringContent(JsonConvert.SerializeObject(Body), Encoding.UTF8, "application/json");
            using var lResponse = await mClient.PostAsync(ApiUrl.TrimEnd('/') + "/" + Method, lContent, lTimeout.Token);
            // The body is read even on failure so the server's reason reaches the log.
            string lText = await lResponse.Content.ReadAsStringAsync();
            if (lResponse.IsSuccessStatusCode)
                return lText;
            ErrorHandler($"{Method} refused: {(int)lResponse.StatusCode} {lText}", LogItemTypeEnum.General);
            return null;
        }

        /// <summary>
        /// Sends one call with the session and reads the answer as T; the default of T when the call
        /// failed.
        /// </summary>
        async Task<(bool Ok, T Result)> Call<T>(string Method, object Body = null)
        {
            try
            {
                // The body becomes a JSON object so the session can be added; a SessionID key in
                // Body is overwritten.
                var lBody = Body == null ? new Newtonsoft.Json.Linq.JObject() : Newtonsoft.Json.Linq.JObject.FromObject(Body);
                lBody["SessionID"] = CurrentLogin?.SessionID;
                string lText = await Send(Method, lBody);
                // Ok means the server accepted; Result can still be null when the answer is JSON
                // null.
                if (lText != null)
                    return (true, JsonConvert.DeserializeObject<T>(lText));
            }
            catch (Exception ex)
            {
                ErrorHandler($"{ex.Message} occurred while calling {Method}", LogItemTypeEnum.General);
            }
            return (false, default);
        }

        public async Task<LoginResult> Login(string Username, string Password, bool RememberMe)
        {
            AccountObj lAccount;
            try
            {
                // Login posts directly rather than through Call, because no session exists yet.
                string lText = await Send("Login", new { Username, Password, SerialNo });
                // A refusal means wrong credentials (Invalid); an exception means the server was
                // unreachable (Network).
                if (lText == null)
                    return LoginResult.Invalid;
                lAccount = JsonConvert.DeserializeObject<AccountObj>(lText);
            }
            catch (Exception ex)
            {
                ErrorHandler($"{ex.Message} occurred while logging in", LogItemTypeEnum.General);
                return LoginResult.Network;
            }

            lAccount.Username = Username;
            lAccount.Password = Password;
            CurrentLogin = lAccount;
            // A fresh list keeps a previous account's devices from merging with this one's.
            mDevices = new List<CMDevice>();
            SelectedDevice = null;

            if (Cache.Logins == null)
                Cache.Logins = new List<LoginDetails>();
            if (RememberMe)
            {
                Cache.Account = lAccount;
                // Removing by username first keeps one remembered entry per user, holding the
                // latest password.
                Cache.Logins.RemoveAll(x => x.Username == Username);
                Cache.Logins.Add(new LoginDetails(Username, Password));
            }
            else
            {
                Cache.Account = null;
            }
            await Storage.SaveToStorage();

            // The login is already kept when the device fetch fails, yet the result still reports
            // Network.
            if (!await RefreshDevices())
                return LoginResult.Network;
            return LoginResult.Success;
        }

        /// <summary>
        /// Fetches the devices and applies each fresh one to the device already held, so bindings
        /// keep their object.
        /// </summary>
        public async Task<bool> RefreshDevices()
        {
            var (lOk, lResponse) = await Call<DeviceResponse>("Devices");
            if (lOk && lResponse?.Devices != null)
            {
                foreach (CMDevice lFresh in lResponse.Devices)
                {
                    CMDevice lDevice = mDevices.FirstOrDefault(x => x.dbID == lFresh.dbID);
                    if (lDevice == null)
                    {
                        // A new device is applied to itself with true before it joins the list.
                        await lFresh.UpdateDevice(lFresh, true);
                        mDevices.Add(lFresh);
                    }
                    else
                    {
                        await lDevice.UpdateDevice(lFresh, false);
                    }
                }
                // Devices the answer no longer contains are dropped: held {1,2} and answered {2,3}
                // leave 2 updated, 3 added and 1 removed.
                mDevices.RemoveAll(x => !lResponse.Devices.Any(y => y.dbID == x.dbID));
            }
            // Raised on failure too, with false; the list is then unchanged.
            DevicesRefreshed?.Invoke(this, lOk);
            return lOk;
        }

        public async Task<bool> StartTracking(bool Fences)
        {
            // Stopping first keeps a single loop running.
            StopTracking();
            bool lResult = await RefreshDevices();
            if (Fences)
                await GetFences();

            mTracking = new CancellationTokenSource();
            CancellationToken lToken = mTracking.Token;
            _ = Task.Run(async () =>
            {
                while (!lToken.IsCancellationRequested)
                {
                    // SyncPeriod is read before each wait, so a change applies from the next
                    // round; without an App it is 30 seconds.
                    await Task.Delay(TimeSpan.FromSeconds(App.Instance?.SyncPeriod ?? 30), lToken);
                    // After logout the loop keeps waiting but sends nothing.
                    if (CurrentLogin != null && !lToken.IsCancellationRequested)
                        await RefreshDevices();
                }
            }, lToken);
            // Only the first refresh's result is returned; the loop's results reach listeners
            // through DevicesRefreshed.
            return lResult;
        }

        public void StopTracking()
        {
            mTracking?.Cancel();
            mTracking = null;
        }

        public async Task<byte[]> GetImage(string Name, string Url)
        {
            try
            {
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Url))
                    return null;
                // Icons are cached by name, so a stored icon is never downloaded again.
                if (await Storage.CheckIcon(Name))
                    return await Storage.LoadIcon(Name);

                // A relative Url is joined to the server: "/icons/a.png" becomes ApiUrl plus
                // "icons/a.png".
                string lUrl = Url.Contains("://") ? Url : ApiUrl.TrimEnd('/') + "/" + Url.TrimStart('/');
                using var lTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(ApiTimeout));
                byte[] lImage = await mClient.GetByteArrayAsync(lUrl, lTimeout.Token);

                // The download is kept twice: as an icon file and as base64 in the icon cache.
                await Storage.SaveIcon(lImage, Name);
                (await Storage.LoadIconCache()).Add(new IconCache() { DeviceIcon = Name, Base64 = Convert.ToBase64String(lImage) });
                await Storage.SaveIconCache();
                return lImage;
            }
            catch (Exception ex)
            {
                ErrorHandler($"{ex.Message} occurred while loading icon {Name}", LogItemTypeEnum.General);
            }
            return null;
        }

        public async Task<AlertContacts> GetDeviceAlertContacts(int DBID)
        {
            return (await Call<AlertContacts>("AlertContacts", new { DBID })).Result;
        }

        public async Task<bool> UpdateDevice(CMDevice Device)
        {
            return (await Call<bool>("UpdateDevice", new { DBID = Device.dbID, Device.Name, Device.DSTEnabled, Device.LowBatteryLevel, Device.MaxSpeed, Device.Notes, Device.AlertContacts })).Ok;
        }

        public async Task<bool> GetDeviceCommands()
        {
            // Needs SelectedDevice set; ActiveCommands keeps its old list on failure.
            var (lOk, lCommands) = await Call<List<Commands>>("Commands", new { DBID = SelectedDevice.dbID });
            if (lOk)
                ActiveCommands = lCommands;
            return lOk;
        }

        public async Task<CMResult> SendCommand(CMDevice Device, int CommandID)
        {
            var (lOk, lResult) = await Call<CMResult>("SendCommand", new { DBID = Device.dbID, CommandID });
            // Any failure becomes an unsuccessful result carrying the localized failure text.
            return lResult ?? new CMResult() { Success = false, Message = CurrentLogin?.FailToComText ?? User.FailToComText };
        }

        public async Task<bool> History(CMDevice Device, DateTime Date)
        {
            // Date.Date drops the time, so the server gets the whole day.
            var (lOk, lHistory) = await Call<List<Data>>("History", new { DBID = Device.dbID, Date = Date.Date });
            if (lOk)
                Device.History = lHistory;
            return lOk;
        }

        public async Task<List<UserMessagesObj>> GetUserMessages(CMDevice Device, DateTime? From, DateTime? To)
        {
            var (lOk, lMessages) = await Call<List<UserMessagesObj>>("Messages", new { DBID = Device.dbID, From, To });
            if (lOk)
                Device.MessageHistory = lMessages;
            // Null on failure, and MessageHistory is then left as it was.
            return lMessages;
        }

        public async Task<bool> UpdateAccount()
        {
            // Needs a login, since CurrentLogin is read directly.
            return (await Call<bool>("UpdateAccount", new { CurrentLogin.DistanceUnits, CurrentLogin.DateFormat, CurrentLogin.Lang })).Ok;
        }

        public async Task<bool> UpdatePassword(string OldPassword, string NewPassword)
        {
            if (!(await Call<bool>("UpdatePassword", new { OldPassword, NewPassword })).Ok)
                return false;
            // The local password and remembered logins change only after the server accepts the
            // new one.
            CurrentLogin.Password = NewPassword;
            Cache.Logins?.Where(x => x.Username == CurrentLogin.Username).ToList().ForEach(x => x.Password = NewPassword);
            await Storage.SaveToStorage();
            return true;
        }

        public async Task<bool> GetPushSettings()
        {
            var (lOk, lSettings) = await Call<PushSettingsModel>("PushSettings");
            if (lOk)
                PushSettings = lSettings;
            return lOk;
        }

        public async Task<bool> SetPushSettings(int Value)
        {
            if (!(await Call<bool>("SetPushSettings", new { Value })).Ok)
                return false;
            // Needs an earlier GetPushSettings, since PushSettings is read directly.
            PushSettings.Value = Value;
            return true;
        }

        /// <summary>
        /// Sends the push id the push SDK gave this phone, with the phone's serial number.
        /// </summary>
        public async Task<bool> SetPushInfo()
        {
            // The id is kept on App before it is sent.
            App.OneSignalPlayerId = OneSignal.User.PushSubscription.Id;
            return (await Call<bool>("SetPushInfo", new { SerialNo, PushID = App.OneSignalPlayerId })).Ok;
        }

        public async Task RequestLocationPermissionAsync(bool Background)
        {
            try
            {
                // Background use asks for the always-allowed permission; otherwise only while in
                // use.
                if (Background)
                    await Permissions.RequestAsync<Permissions.LocationAlways>();
                else
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }
            catch (Exception ex)
            {
                ErrorHandler($"{ex.Message} occurred while asking for the location permission", LogItemTypeEnum.General);
            }
        }

        public async Task<string> GetFriendlyName()
        {
            return (await Call<string>("FriendlyName", new { SerialNo })).Result;
        }

        public async Task<bool> SetFriendlyName(string Name)
        {
            return (await Call<bool>("SetFriendlyName", new { SerialNo, Name })).Ok;
        }

        public async Task<bool> GetFences()
        {
            var (lOk, lFences) = await Call<List<Fence>>("Fences");
            if (lOk)
                Fences = lFences;
            return lOk;
        }

        /// <summary>
        /// Stores a new fence with the devices it applies to; the fence takes the id the server gave.
        /// </summary>
        public async Task<bool> CreateFenceApplications(Fence Fence)
        {
            var (lOk, lFence) = await Call<Fence>("CreateFence", new { Fence });
            if (lOk)
                Fence.DBID = lFence.DBID;
            return lOk;
        }

        /// <summary>
        /// Stores a changed fence with the devices it now applies to.
        /// </summary>
        public async Task<bool> UpdateFenceApplications(Fence Fence)
        {
            return (await Call<Fence>("UpdateFence", new { Fence })).Ok;
        }

        public async Task<Location> SearchAddress(string Text)
        {
            return (await Call<Location>("SearchAddress", new { Text })).Result;
        }
    }
}
