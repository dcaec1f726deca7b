/*
 * Holds the logged-in account as read from the server's login answer. ApiAccess.Login fills it
 * from that answer and sets the two credentials itself, then keeps it as CurrentLogin, whose
 * session every later call carries. The settings fields steer ApiAccess's unit and date formats
 * and are sent back by UpdateAccount. The text fields are the pages' words in the account's
 * language.
 */
namespace SolbeTro
{
    /// <summary>
    /// The logged-in account as the server sends it: its settings and the texts the pages show in
    /// the account's language.
    /// </summary>
    public class AccountObj
    {
        /// <summary>
        /// Not read from the answer: Login overwrites Username and Password with what the user
        /// typed, and UpdatePassword replaces Password once the server accepts a change.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// ApiAccess.Call copies this into the body of every call after login.
        /// </summary>
        public string SessionID { get; set; }
        public int AccOptions { get; set; }
        public bool CanEditFences { get; set; }
        public string BLEUID { get; set; }
        public int BLEMaj { get; set; }
        public int BLEMin { get; set; }
        /// <summary>
        /// ApiAccess.DistanceUnits gives "kph" only for Kilometers; any other value, null included,
        /// gives "mph".
        /// </summary>
        public DistanceUnits? DistanceUnits { get; set; }
        /// <summary>
        /// Only US selects "MM/dd/yyyy HH:mm:ss" in ApiAccess.DateTimeFormat; null or any other
        /// value gives the day-first format.
        /// </summary>
        public DateFormat? DateFormat { get; set; }
        /// <summary>
        /// Sent to the server, with the unit and date settings, by ApiAccess.UpdateAccount.
        /// </summary>
        public Language? Lang { get; set; }

        /// <summary>
        /// Each text comes from the login answer by property name; one the answer lacks stays null.
        /// </summary>
        public string AccountSettingsSavedText { get; set; }
        public string AccountSettingsText { get; set; }
        public string AlertCont1Text { get; set; }
        public string AlertCont2Text { get; set; }
        public string AlertCont3Text { get; set; }
        public string AllText { get; set; }
        public string ArmWaitText { get; set; }
        public string AutoArmNoChangeText { get; set; }
        public string ChangePassword { get; set; }
        public string ClipBoardText { get; set; }
        public string CommandHeaderText { get; set; }
        public string CommandPasswordIncorrectText { get; set; }
        public string CommandSentText { get; set; }
        public string CommConnected { get; set; }
        public string ConfirmArm { get; set; }
        public string ConfirmDisarm { get; set; }
        public string ConfirmPassword { get; set; }
        public string ContactText { get; set; }
        public string DateFormatText { get; set; }
        public string DeviceSettingsText { get; set; }
        public string DevSettingsSavedText { get; set; }
        public string DMYText { get; set; }
        public string DSTText { get; set; }
        public string EnterContactPlaceholder { get; set; }
        public string FailedSaveAccText { get; set; }
        public string FailedSaveDevText { get; set; }
        public string FailedToChangePassword { get; set; }
        /// <summary>
        /// ApiAccess.SendCommand shows this when a command call fails, falling back to
        /// User.FailToComText while there is no login.
        /// </summary>
        public string FailToComText { get; set; }
        public string GoogleAPIKeyApp { get; set; }
        public string LangChangeText { get; set; }
        public string LogoutText { get; set; }
        public string LowBattTxt { get; set; }
        public string MaxSpeedTxt { get; set; }
        public string MDYText { get; set; }
        public string NameText { get; set; }
        public string NewPassword { get; set; }
        public string No { get; set; }
        public string NotesTxt { get; set; }
        public string OffText { get; set; }
        public string OKText { get; set; }
        public string OldPassword { get; set; }
        public string OnText { get; set; }
        public string PasswordChangedSuccessfully { get; set; }
        public string PasswordPlaceholder { get; set; }
        public string PushSettingsText { get; set; }
        public string SaveText { get; set; }
        public string SearchText { get; set; }
        public string SelectCommandText { get; set; }
        public string SendCommandText { get; set; }
        public string SettingsText { get; set; }
        public string StSpText { get; set; }
        public string TheNewandOldMatch { get; set; }
        public string TimeOutText { get; set; }
        public string TimeZoneNumberText { get; set; }
        public string TimeZoneText { get; set; }
        public string UnitSpeedText { get; set; }
        public string Yes { get; set; }
    }
}
