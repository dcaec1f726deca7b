/*
 * Holds the state of one tracked device as a bindable model: position, speed, heading, battery,
 * status, subscription and icon data. Setters store a value and raise PropertyChanged for it and
 * for the derived properties whose getters read it. UpdateDevice copies a freshly received
 * CMDevice into this instance, so existing bindings see the new values. When icon names change or
 * an update is forced, it loads icon bytes from embedded resources first and falls back to
 * App.Api.GetImage. The IconChanged, PositionChanged, AppOptionsChanged and MotionAlarmChanged
 * events notify listeners outside data binding.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;

namespace SolbeTro
{
    /// <summary>
    /// Because the class lists INotifyPropertyChanged in its own base list, the PropertyChanged
    /// event declared below is the one that interface subscribers, such as bindings, attach to.
    /// OnPropertyChanged raises that event.
    /// </summary>
    public class CMDevice : ObservableObject, INotifyPropertyChanged
    {
        private string mLastCommTime = null;
        private string mAddress = null;
        private string mStatusText = null;

        private string mBatteryLevelText = null;

        private string mGPSAccuracyText = null;
        private string mLastGPSFix = null;
        private string mLastCommandText = null;
        private int mSpeedKPH;
        /// <summary>
        /// Written only by the SpeedKPH setter and read through SpeedStr. It stays null until
        /// SpeedKPH is first assigned.
        /// </summary>
        protected string mSpeedStr = null;
        private int mHeading;
        /// <summary>
        /// Written only by the Heading setter and exposed through HeadingStr as an eight-point
        /// compass label.
        /// </summary>
        protected string mHeadingStr = null;
        /// <summary>
        /// Rebuilt on every read of AccuracyStr. Its stored value only caches the last string
        /// returned.
        /// </summary>
        protected string mAccuracyStr = null;
        private string mStatusColor = null;
        private string mName = null;
        private DeviceStatus mStatus;
        private double mBatteryLevel = 0;
        private bool mOnCharge = false;
        private int mAltitude;
        private string mHeadingString;
        private double mLowBatteryLevel = 0;
        private int mMaxSpeed = 0;
        private string mExpirationStatus = null;
        private string mExpirationDisplay = null;
        private AlertContacts mAlertContacts = null;
        private string mIntervalString;

        /// <summary>
        /// Public backing field for UseServerForMapIcon. Writing it directly skips both
        /// PropertyChanged and IconChanged.
        /// </summary>
        public bool mUseServerForMapIcon = false;
        private ImageSource mListImageSource = null;
        private ImageSource mMapImageSource = null;
        /// <summary>
        /// List icon bytes filled by UpdateIconLocationListBase or LoadListImageFromUrl and
        /// returned by ListImage.
        /// </summary>
        private byte[] mListImage = null;
        /// <summary>
        /// Map icon bytes filled by UpdateIconLocationMapBase or LoadMapImageFromUrl and returned
        /// by MapImage.
        /// </summary>
        private byte[] mMapImage = null;
        /// <summary>
        /// Backing field for IconLocationListBase, the icon file name used as a resource name and
        /// as the GetImage name.
        /// </summary>
        private string mListImageName = null;
        /// <summary>
        /// Backing field for IconLocationMapBase, the name passed to the server when the map icon
        /// is not embedded.
        /// </summary>
        private string mMapImageName = null;
        /// <summary>
        /// Backing field for PositionAccuracy, in metres as shown by AccuracyStr.
        /// </summary>
        private int mAccuracy = 0;
        private int mAppOptions;

        protected string mStatusIconBase = null;
        private string mStatusIcon = null;

        private string mLatLonText = null;
        private PositionTypes mPositionType;

        private string mIconLocationList = null;
        private string mIconLocationMap = null;

        private bool mMotionAlarmEnabled = false;

        /// <summary>
        /// New devices start visible. No other member here changes IsVisible.
        /// </summary>
        public CMDevice()
        {
            IsVisible = true;
        }

        /// <summary>
        /// Returns Name, so it is null until a name has been set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Most callers pass the name explicitly, often of a computed property rather than the
        /// caller. CallerMemberName only fills in the name when the argument is omitted.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int dbID { get; set; }

        public string UID { get; set; }

        /// <summary>
        /// Also raises LastGPSFixTimeString, because that getter parses this value each time it is
        /// read.
        /// </summary>
        public string LastGPSFix
        {
            get { return mLastGPSFix; }
            set
            {
                if (mLastGPSFix != value)
                {
                    mLastGPSFix = value;                    
                    this.OnPropertyChanged("LastGPSFix");
                    this.OnPropertyChanged("LastGPSFixTimeString");

                }
            }
        }

        public int Language { get; set; }

        /// <summary>
        /// Public backing for AuxTxt. Assigning it directly raises neither AuxTxt nor
        /// AuxTxtVisible.
        /// </summary>
        public string mAuxTxt { get; set; }
        public string AuxTxt
        {
            get
            {
                return mAuxTxt;
            }

            set
            {
                if (mAuxTxt != value)
                {
                    mAuxTxt = value;
                    OnPropertyChanged("AuxTxt");
                    OnPropertyChanged("AuxTxtVisible");
                }

            }
        }


        public string LastCommTime
        {
            get { return mLastCommTime; }
            set
            {
                if (mLastCommTime != value)
                {
                    mLastCommTime = value;
                    this.OnPropertyChanged("LastCommTime");
                    this.OnPropertyChanged("LastCommTimeString");

                }
            }
        }

        /// <summary>
        /// Unlike most setters here, it has no equality check, so every assignment rebuilds
        /// SpeedStr and raises both notifications. SpeedStr is fixed at assignment time, so a later
        /// change to App.Api.DistanceUnits is not reflected until SpeedKPH is set again.
        /// </summary>
        public int SpeedKPH
        {
            get { return mSpeedKPH; }
            set
            {
                mSpeedKPH = value;
                // Only the exact string "kph" selects kilometres. Any other value, including null,
                // converts to miles.
                if (App.Api.DistanceUnits == "kph")
                {
                    mSpeedStr = mSpeedKPH.ToString() + "kph";
                }
                else
                {
                    // Example: 100 kph times 0.621371192 gives 62.137…, which Math.Round turns
                    // into "62mph". Math.Round rounds exact halves to the nearest even number.
                    mSpeedStr = ((int)Math.Round((double)SpeedKPH * 0.621371192)).ToString() + "mph";
                }

                OnPropertyChanged("SpeedKPH");
                OnPropertyChanged("SpeedStr");

            }
        }

        /// <summary>
        /// Computed from AuxTxt. The AuxTxt setter raises this name so bindings re-read it.
        /// </summary>
        public bool AuxTxtVisible
        {
            get { return !string.IsNullOrEmpty(AuxTxt); }
        }

        /// <summary>
        /// Computed from LastCommandText, whose setter raises this name.
        /// </summary>
        public bool LastCommandVisible
        {
            get { return !string.IsNullOrEmpty(LastCommandText); }
        }

        public string LastCommandText
        {
            get
            {
                return mLastCommandText;
            }

            set
            {
                if (mLastCommandText != value)
                {
                    mLastCommandText = value;                    
                    OnPropertyChanged("LastCommandText");
                    OnPropertyChanged("LastCommandVisible");
                }

            }
        }


        /// <summary>
        /// No equality check, so every assignment raises Heading and HeadingStr.
        /// </summary>
        public int Heading
        {
            get { return mHeading; }
            set
            {
                mHeading = value;
                // Eight 45-degree sectors centred on the compass points. For example, 100 is below
                // 112.5, so it gives "E", and 340 falls through to the final "N". Negative values
                // also yield "N" because they are below 22.5, and values of 360 or more reach the
                // last branch.
                if (mHeading < 22.5)
                {
                    mHeadingStr = "N";
                }
                else if (mHeading < 67.5)
                {
                    mHeadingStr = "NE";
                }
                else if (mHeading < 112.5)
                {
                    mHeadingStr = "E";
                }
                else if (mHeading < 157.5)
                {
                    mHeadingStr = "SE";
                }
                else if (mHeading < 202.5)
                {
                    mHeadingStr = "S";
                }
                else if (mHeading < 247.5)
                {
                    mHeadingStr = "SW";
                }
                else if (mHeading < 292.5)
                {
                    mHeadingStr = "W";
                }
                else if (mHeading < 337.5)
                {
                    mHeadingStr = "NW";
                }
                else
                {
                    mHeadingStr = "N";
                }


                OnPropertyChanged("Heading");
                OnPropertyChanged("HeadingStr");
            }
        }

        /// <summary>
        /// Stored as given and not derived from Heading. HeadingStr is the derived compass label.
        /// </summary>
        public string HeadingString
        {
            get { return mHeadingString; }
            set
            {
                if (mHeadingString != value)
                {
                    mHeadingString = value;
                    OnPropertyChanged("HeadingString");
                }
            }
        }




        public string Name
        {
            get { return mName; }
            set
            {
                if (mName != value)
                {
                    mName = value;                   
                    OnPropertyChanged("Name");
                }
            }
        }

        public double Lat { get; set; }
        public double Lon { get; set; }

        /// <summary>
        /// Raises only "StatusColor", not "Status". StatusColor is a separately stored string, so
        /// that notification makes bindings re-read a value this setter does not change.
        /// </summary>
        public DeviceStatus Status
        {
            get { return mStatus; }
            set
            {
                if (mStatus != value)
                {
                    mStatus = value;
                    OnPropertyChanged("StatusColor");
                }

            }
        }

        public Motion MotionStatus { get; set; }
        public DeviceTypes DeviceType { get; set; }

        /// <summary>
        /// Parses the StatusColor hex string each time it is read. The StatusColor setter raises
        /// this name.
        /// </summary>
        public Microsoft.Maui.Graphics.Color StatusColorCol
        {
            get { return Microsoft.Maui.Graphics.Color.FromHex(StatusColor); }
        }

        /// <summary>
        /// Also raises StatusColorCol and StatusImageSource, since bindings for those follow the
        /// status colour.
        /// </summary>
        public string StatusColor
        {
            get { return mStatusColor; }
            set
            {
                if (mStatusColor != value)
                {
                    mStatusColor = value;
                    OnPropertyChanged("StatusColor");
                    OnPropertyChanged("StatusColorCol");
                    OnPropertyChanged("StatusImageSource");

                }

            }
        }


        public string StatusText
        {
            get { return mStatusText; }
            set
            {
                if (mStatusText != value)
                {
                    mStatusText = value;                    
                    OnPropertyChanged("StatusText");
                }

            }
        }

        public string DeviceTypeDesc { get; set; }

        public string Address
        {
            get { return mAddress; }
            set
            {
                if (mAddress != value)
                {
                    mAddress = value;                    
                    OnPropertyChanged("Address");
                }

            }
        }

        /// <summary>
        /// The BatteryLevelIconText and BatteryLevelIconColor setters store "" when given null.
        /// </summary>
        private string mBatteryLevelIconText { get; set; }
        /// <summary>
        /// The null-to-empty replacement runs before the comparison. Starting from the initial
        /// null, assigning null stores "" and raises once, and later null assignments raise
        /// nothing.
        /// </summary>
        public string BatteryLevelIconText
        {
            get
            {
                return mBatteryLevelIconText;
            }
            set
            {
                if (value == null)
                {
                    value = "";
                }
                
                if (mBatteryLevelIconText != value)
                {
                    mBatteryLevelIconText = value;
                    this.OnPropertyChanged("BatteryLevelIconText");
                }
            }
        }


        private string mBatteryLevelIconColor { get; set; }
        /// <summary>
        /// Same null-to-empty rule as BatteryLevelIconText, applied before the change check.
        /// </summary>
        public string BatteryLevelIconColor
        {
            get
            {
                return mBatteryLevelIconColor;
            }
            set
            {
                if (value == null)
                {
                    value = "";
                }
                
                if (mBatteryLevelIconColor != value)
                {
                    mBatteryLevelIconColor = value;
                    this.OnPropertyChanged("BatteryLevelIconColor");
                }
            }
        }

        public bool ActiveMotionAlarm { get; set; }
        /// <summary>
        /// Raises BatteryLevelText and ShowBatteryIcon although neither is computed from the level.
        /// It also raises BatteryIcon and BatteryIconMap, whose bands read this value.
        /// </summary>
        public double BatteryLevel
        {
            get { return mBatteryLevel; }
            set
            {
                if (mBatteryLevel != value)
                {
                    mBatteryLevel = value;

                    OnPropertyChanged("BatteryLevel");
                    OnPropertyChanged("BatteryLevel");
                    OnPropertyChanged("BatteryLevelText");
                    OnPropertyChanged("BatteryIcon");
                    OnPropertyChanged("BatteryIconMap");
                    OnPropertyChanged("ShowBatteryIcon");
                    

                }

            }
        }

        /// <summary>
        /// BatteryIcon checks this text for a voltage marker and ShowBatteryIcon tests it for
        /// emptiness, so both are raised. BatteryIconMap ignores the text.
        /// </summary>
        public string BatteryLevelText
        {
            get { return mBatteryLevelText; }
            set
            {
                if (mBatteryLevelText != value)
                {
                    mBatteryLevelText = value;                    
                    OnPropertyChanged("BatteryLevelText");
                    OnPropertyChanged("BatteryIcon");
                    OnPropertyChanged("ShowBatteryIcon");
                }

            }
        }

        /// <summary>
        /// Public backing for SysAssetSettings. Assigning it directly skips the notification.
        /// </summary>
        public SystemAssetSettings mSysAssetSettings { get; set; }
        public SystemAssetSettings SysAssetSettings
        {
            get { return mSysAssetSettings; }
            set
            {
                if (mSysAssetSettings != value)
                {
                    mSysAssetSettings = value;
                    OnPropertyChanged("SysAssetSettings");
                }

            }
        }


        public int GPSAccuracy { get; set; }

        public string GPSAccuracyText
        {
            get { return mGPSAccuracyText; }
            set
            {
                if (mGPSAccuracyText != value)
                {
                    mGPSAccuracyText = value;                    
                    OnPropertyChanged("GPSAccuracyText");
                }

            }
        }
        public bool FlightModeEnabled { get; set; }
        public bool EcoModeEnabled { get; set; }
        public bool DSTEnabled { get; set; }

        public double TimeOffset { get; set; }

        public bool DevicePanicAlarm { get; set; }
        public int SMSCredits { get; set; }
        public int PositionCredits { get; set; }
        public SubscriptionType SubType { get; set; }

        private string mSubscriptionExpiration = "";
        public string SubscriptionExpiration
        {
            get { return mSubscriptionExpiration; }
            set
            {
                if (mSubscriptionExpiration != value)
                {
                    mSubscriptionExpiration = value;
                    OnPropertyChanged("SubscriptionExpiration");
                }

            }
        }

        /// <summary>
        /// Stored threshold only. Nothing here compares it with BatteryLevel or sets
        /// LowBatteryTrue.
        /// </summary>
        public double LowBatteryLevel
        {
            get { return mLowBatteryLevel; }
            set
            {
                if (mLowBatteryLevel != value)
                {
                    mLowBatteryLevel = value;
                    OnPropertyChanged("LowBatteryLevel");
                }

            }
        }

        public int MaxSpeed
        {
            get { return mMaxSpeed; }
            set
            {
                if (mMaxSpeed != value)
                {
                    mMaxSpeed = value;
                    OnPropertyChanged("MaxSpeed");
                }

            }
        }



        public bool LowBatteryTrue { get; set; }
        public bool ArmEnable { get; set; }
        public string NextWakeTime { get; set; }
        public PacketMode CurrentMode { get; set; }
        public PacketMode PendingMode { get; set; }
        public bool AdminEnabled { get; set; }
        public bool CommandsEnabled { get; set; }
        public bool HistoryEnabled { get; set; }
        public bool DeleteHistoryEnabled { get; set; }
        public int TCPComms { get; set; }
        public int Temp { get; set; }
        public int LastCmdIDX { get; set; }
        public int LastCmdSnt { get; set; }
        public int LastCmdDel { get; set; }
        public int LastCmdAck { get; set; }

        /// <summary>
        /// True when any of the four bits selected by mask 0xF000 is set in DeviceSettings. For
        /// example, 0x1000 gives true and 0x0FFF gives false.
        /// </summary>
        public bool isCamera => (DeviceSettings & 0xF000) > 0 ? true : false;

        public int Altitude
        {
            get { return mAltitude; }
            set
            {
                if (mAltitude != value)
                {
                    mAltitude = value;
                    OnPropertyChanged("Altitude");
                }

            }
        }


        /// <summary>
        /// Raises only the two icon names whose getters check OnCharge, not "OnCharge" itself.
        /// </summary>
        public bool OnCharge
        {
            get { return mOnCharge; }
            set
            {
                if (mOnCharge != value)
                {
                    mOnCharge = value;                    
                    OnPropertyChanged("BatteryIcon");
                    OnPropertyChanged("BatteryIconMap");

                }

            }
        }

        public double PacketTimeOffsetincDST { get; set; }

        /// <summary>
        /// Raised with only the sender when AppOptions changes. AppOptions raises no
        /// PropertyChanged.
        /// </summary>
        public event IconChangedHandler AppOptionsChanged;
        public int AppOptions
        {
            get
            {
                return mAppOptions;
            }
            set
            {
                if (mAppOptions != value)
                {
                    mAppOptions = value;
                    if (AppOptionsChanged != null){AppOptionsChanged(this); };
                }
            }
        }

        public int DeviceSettings { get; set; }

        public string CommandPassword { get; set; }

        public string ExpirationStatus
        {
            get { return mExpirationStatus; }
            set
            {
                if (mExpirationStatus != value)
                {
                    mExpirationStatus = value;                    
                    OnPropertyChanged("ExpirationStatus");
                }

            }
        }

        /// <summary>
        /// Also raises BackgroundColor, which is derived from this value.
        /// </summary>
        public string ExpirationDisplay
        {
            get { return mExpirationDisplay; }
            set
            {
                if (mExpirationDisplay != value)
                {
                    mExpirationDisplay = value;
                    OnPropertyChanged("ExpirationDisplay");
                    OnPropertyChanged("BackgroundColor");
                }

            }
        }

        /// <summary>
        /// Reads the backing field directly, so it is true whenever ExpirationStatus holds any
        /// non-empty text.
        /// </summary>
        public bool ExpirationVisible
        {
            get { return !string.IsNullOrEmpty(mExpirationStatus); }
        }


        public AlertContacts AlertContacts
        {
            get { return mAlertContacts; }
            set
            {
                if (mAlertContacts != value)
                {
                    mAlertContacts = value;                    
                    OnPropertyChanged("AlertContacts");
                }

            }
        }

        public bool FencesEnabled { get; set; }
        public string Notes { get; set; }

        /// <summary>
        /// A change raises PropertyChanged first and then IconChanged, so icon listeners can
        /// rebuild map markers.
        /// </summary>
        public bool UseServerForMapIcon
        {
            get { return mUseServerForMapIcon; }
            set
            {
                if (mUseServerForMapIcon != value)
                {
                    mUseServerForMapIcon = value;
                    OnPropertyChanged("UseServerForMapIcon");
                    if (IconChanged != null) { IconChanged(this); };

                }

            }
        }

        public bool AutoArmActive { get; set; }

        public DeviceTypes PositionSource { get; set; }
        public string DeviceDescription { get; set; }
        public int DeviceModel { get; set; }

        public int SimpleView { get; set; }


        public List<Commands> AvailableCommands { get; set; }

        public int AlertsView { get; set; }
        public int AlertsCount { get; set; }

        public string ContactPlaceHolder { get; set; }

        /// <summary>
        /// Public backing for IntervalStringVisible. Assigning it directly skips the notification.
        /// </summary>
        public bool mIntervalStringVisible { get; set; } = false;
        /// <summary>
        /// Raises its own name on change.
        /// </summary>
        public bool IntervalStringVisible
        {
            get { return mIntervalStringVisible; }
            set
            {
                if (mIntervalStringVisible != value)
                {
                    mIntervalStringVisible = value;                    
                    OnPropertyChanged("IntervalStringVisible");
                }
            }
        }
        /// <summary>
        /// Visibility is updated through the IntervalStringVisible setter, so its notification
        /// fires before this property's own. Null and empty both hide the string.
        /// </summary>
        public string IntervalString
        {
            get { return mIntervalString; }
            set
            {

                if (mIntervalString != value)
                {
                    mIntervalString = value;

                    if (string.IsNullOrEmpty(mIntervalString))
                    {
                        IntervalStringVisible = false;
                    }
                    else
                    {
                        IntervalStringVisible = true;
                    }

                    OnPropertyChanged("IntervalString");
                }

            }


        }

        /// <summary>
        /// Loads list icon bytes from an embedded resource named by ApiAccess.ResourceSource plus
        /// the list base name. On a miss it starts LoadListImageFromUrl, which is async void and
        /// not awaited. The check below therefore sees whatever mListImage holds at that moment,
        /// and the download later sets the image itself. Neither path raises ListImageSource.
        /// </summary>
        private void UpdateIconLocationListBase()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ApiAccess.ResourceSource + mListImageName))
            {
                if (stream == null)
                {
                    LoadListImageFromUrl(IconLocationList);
                }
                else
                {
                    // The buffer is sized from the resource length, and the position is reset to
                    // the start before reading.
                    mListImage = new byte[stream.Length];
                    stream.Position = 0;
                    stream.Read(mListImage, 0, (int)stream.Length);
                }
            }

            if (mListImage != null)
            {
                // The factory opens a new MemoryStream on each call, so the image can be decoded
                // more than once. It reads the mListImage field at call time, not when the lambda
                // was created.
                mListImageSource = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(mListImage);
                });
            }
        }

        /// <summary>
        /// Set by UpdateDevice with a stream over freshly loaded bytes. Setting it raises the
        /// notification, unlike the field writes in the icon helpers.
        /// </summary>
        public ImageSource ListImageSource
        {
            get { return mListImageSource; }
            set
            {
                if (mListImageSource != value)
                {
                    mListImageSource = value;
                    this.OnPropertyChanged("ListImageSource");
                }
            }
        }

        /// <summary>
        /// Stores the status icon's file name without raising any notification. UpdateDevice
        /// compares it to decide whether to reload StatusImageSource.
        /// </summary>
        public string StatusIconBase
        {
            get { return mStatusIconBase; }
            set
            {
                try
                {
                    if (mStatusIconBase != value)
                    {
                        mStatusIconBase = value;
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Protected backing for StatusImageSource. Writes to it skip the notification.
        /// </summary>
        protected ImageSource mStatusImageSource { get; set; }
        public ImageSource StatusImageSource
        {
            get { return mStatusImageSource; }
            set
            {
                if (mStatusImageSource != value)
                {
                    mStatusImageSource = value;
                    OnPropertyChanged("StatusImageSource");
                }
            }
        }

        /// <summary>
        /// Stores the list icon's file name without notification. It is the name looked up in
        /// embedded resources and passed to GetImage.
        /// </summary>
        public string IconLocationListBase
        {
            get { return mListImageName; }
            set
            {
                try
                {
                    if (mListImageName != value)
                    {
                        mListImageName = value;
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Stores without notification. UpdateDevice passes it to GetImage as the status icon's
        /// location when no embedded trail image exists.
        /// </summary>
        public string StatusIcon
        {
            get { return mStatusIcon; }
            set
            {
                if (mStatusIcon != value)
                {
                    mStatusIcon = value;
                }
            }
        }

        /// <summary>
        /// Shown whenever BatteryLevelText has text, regardless of BatteryLevel.
        /// </summary>
        public bool ShowBatteryIcon
        {
            get
            { return !string.IsNullOrEmpty(BatteryLevelText); }
        }

        /// <summary>
        /// Read-only view of the list icon bytes, which stay null until one of the loaders
        /// succeeds.
        /// </summary>
        public byte[] ListImage
        {
            get
            {
                return mListImage;
            }
        }

        /// <summary>
        /// Read-only view of the map icon bytes, which stay null until UpdateIconLocationMapBase or
        /// LoadMapImageFromUrl fills them.
        /// </summary>
        public byte[] MapImage
        {
            get
            {
                return this.mMapImage;
            }
        }

        

        /// <summary>
        /// Being async void, callers cannot await it or see its exceptions. When bytes arrive it
        /// replaces mListImage and builds mListImageSource without raising ListImageSource.
        /// </summary>
        async void LoadListImageFromUrl(string URL)
        {
            mListImage = await App.Api.GetImage(IconLocationListBase, URL);
            if (mListImage != null)
            {
                mListImageSource = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(mListImage);
                });
            }
        }


        /// <summary>
        /// Raises PositionChanged after PropertyChanged, so position listeners are told whenever
        /// the coordinate text changes.
        /// </summary>
        public string LatLonText
        {
            get { return mLatLonText; }
            set
            {
                if (mLatLonText != value)
                {
                    mLatLonText = value;                    
                    OnPropertyChanged("LatLonText");
                    if (PositionChanged != null) { PositionChanged(this); };

                }

            }
        }

        /// <summary>
        /// Raised by LatLonText, AuxDataVisible, AuxDataString, AuxData and PositionAccuracy when
        /// they change.
        /// </summary>
        public event PositionChangedHandler PositionChanged;
        /// <summary>
        /// Raises AccuracyStr rather than its own name, because the AccuracyStr getter switches on
        /// this value.
        /// </summary>
        public PositionTypes PositionType
        {
            get { return mPositionType; }
            set
            {
                if (mPositionType != value)
                {
                    mPositionType = value;
                    OnPropertyChanged("AccuracyStr");

                }

            }
        }

        /// <summary>
        /// Public backing for AuxDataVisible. Assigning it directly skips both events.
        /// </summary>
        public bool mAuxDataVisible { get; set; }
        public bool AuxDataVisible
        {
            get
            {
                return mAuxDataVisible;
            }

            set
            {
                if (mAuxDataVisible != value)
                {
                    mAuxDataVisible = value;
                    if (PositionChanged != null) { PositionChanged(this); };
                    OnPropertyChanged("AuxDataVisible");
                }

            }
        }

        /// <summary>
        /// Public backing for AuxDataString. Assigning it directly skips both events.
        /// </summary>
        public string mAuxDataString { get; set; }
        public string AuxDataString
        {
            get
            {
                return mAuxDataString;
            }

            set
            {
                if (mAuxDataString != value)
                {
                    mAuxDataString = value;
                    if (PositionChanged != null) { PositionChanged(this); };
                    OnPropertyChanged("AuxDataString");
                }

            }
        }


        /// <summary>
        /// Public backing for AuxData. Assigning it directly skips parsing and all events.
        /// </summary>
        public string mAuxData { get; set; }
        /// <summary>
        /// Values starting with "LIGHTS" are split on ';' and the second field becomes
        /// AuxDataString, which is empty when there is no ';'. Any other value hides the aux data.
        /// </summary>
        public string AuxData
        {
            get
            {
                return mAuxData;
            }

            set
            {
                if (mAuxData != value)
                {
                    mAuxData = value;
                    // Example: "LIGHTS;ON" gives AuxDataString "ON" and makes it visible. "TEMP;5"
                    // takes the else branch, which hides the aux data but leaves the previous
                    // AuxDataString in place.
                    if (!string.IsNullOrEmpty(mAuxData) && mAuxData.StartsWith("LIGHTS"))
                    {
                        string[] x = mAuxData.Split(';');
                        AuxDataString = x.Length > 1 ? x[1] : "";
                        AuxDataVisible = true;
                    } else
                    {
                        AuxDataVisible = false;
                    }
                    
                    // One AuxData change can raise PositionChanged up to three times: from the
                    // AuxDataString setter, from the AuxDataVisible setter, and here.
                    if (PositionChanged != null) { PositionChanged(this); };                    
                    OnPropertyChanged("AuxData");
                }

            }
        }

        /// <summary>
        /// Raises AccuracyStr because that getter appends this value, and raises PositionChanged
        /// for position listeners.
        /// </summary>
        public int PositionAccuracy
        {
            get { return mAccuracy; }
            set
            {
                if (mAccuracy != value)
                {
                    mAccuracy = value;
                    if (PositionChanged != null) { PositionChanged(this); };
                    OnPropertyChanged("AccuracyStr");
                }

            }
        }

        /// <summary>
        /// A null DeviceIcon throws at ToString before any request, which faults the returned task
        /// for the awaiting caller. IconChanged is raised only when bytes came back.
        /// </summary>
        async Task LoadMapImageFromUrl(string DeviceIcon, string URL)
        {
            mMapImage = await App.Api.GetImage(DeviceIcon.ToString(), URL);
            if (mMapImage != null)
            { if (IconChanged != null) { IconChanged(this); }; }
        }

        /// <summary>
        /// Raises IconChanged before the PropertyChanged notifications. ListImageSource is also
        /// announced, though it is reloaded separately in UpdateDevice.
        /// </summary>
        public string IconLocationList
        {
            get { return mIconLocationList; }
            set
            {
                if (mIconLocationList != value)
                {
                    mIconLocationList = value;
                    if (IconChanged != null) { IconChanged(this); };
                    this.OnPropertyChanged("IconLocationList");
                    this.OnPropertyChanged("ListImageSource");
                }

            }
        }

        /// <summary>
        /// Raised with only the sender by UseServerForMapIcon, IconLocationList,
        /// LoadMapImageFromUrl and UpdateIconLocationMapBase.
        /// </summary>
        public event IconChangedHandler IconChanged;

        /// <summary>
        /// Changing this does not reload the map icon by itself. UpdateDevice calls
        /// UpdateIconLocationMapBase after assigning it.
        /// </summary>
        public string IconLocationMap
        {
            get { return mIconLocationMap; }
            set
            {
                if (mIconLocationMap != value)
                {
                    mIconLocationMap = value;
                    this.OnPropertyChanged("IconLocationMap");
                }

            }
        }

        /// <summary>
        /// Raised after PropertyChanged when MotionAlarmEnabled actually changes.
        /// </summary>
        public event MotionAlarmChangedHandler MotionAlarmChanged;
        public bool MotionAlarmEnabled 
        { 
            get { return mMotionAlarmEnabled; }
            set
            {
                if (mMotionAlarmEnabled != value)
                {
                    mMotionAlarmEnabled = value;
                    this.OnPropertyChanged("MotionAlarmEnabled");
                    if (MotionAlarmChanged != null) { MotionAlarmChanged(this); };
                }

            }
        }

        /// <summary>
        /// Loads the map icon bytes into mMapImage. It looks up the list icon's base name in the
        /// embedded deviceicons folder, and on a miss fetches from the server using the map base
        /// name and the map icon's location. IconChanged is raised afterwards whether or not any image
        /// was found.
        /// </summary>
        async Task UpdateIconLocationMapBase()
        {
            mMapImage = await ImageSourceToByteArrayAsync("deviceicons", IconLocationListBase);
            if(mMapImage == null)
            {
                await LoadMapImageFromUrl(IconLocationMapBase, IconLocationMap);
            }
            // When the server fallback returned bytes, LoadMapImageFromUrl has already raised
            // IconChanged, so listeners get it twice in that case.
            if (IconChanged != null) { IconChanged(this); };
        }


        /// <summary>
        /// Stores without notification. It only matters to the next map icon load, which passes it
        /// to GetImage.
        /// </summary>
        public string IconLocationMapBase
        {
            get { return mMapImageName; }
            set
            {
                try
                {
                    if (mMapImageName != value)
                    {
                        mMapImageName = value;
                    }
                }
                catch (Exception e)
                {
                }
            }
        }


        /// <summary>
        /// Black when ExpirationDisplay is empty or equals "#5CB85C" ignoring case. Otherwise the
        /// display string itself is returned as the colour. For example, "#5cb85c" upper-cases to a
        /// match and gives "#000000".
        /// </summary>
        public string BackgroundColor
        {
            get
            {
                if (string.IsNullOrEmpty(ExpirationDisplay))
                {
                    return "#000000";
                }
                else if (ExpirationDisplay.ToUpper() != "#5CB85C")
                {
                    return ExpirationDisplay;
                }
                else
                {
                    return "#000000";
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no notification. It is set true by the constructor.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Checks run in order. Voltage text wins first, then charging, then the level bands. For
        /// example, a level of 70 with no "v" and not charging gives "threequartersbattery.png". A
        /// level outside 0 to 100, such as 150 or -1, gives "", meaning no icon.
        /// </summary>
        public string BatteryIcon
        {
            get
            {
                // The check is case-sensitive, so only a lowercase "v" in the text selects the
                // voltage icon.
                if (BatteryLevelText != null && BatteryLevelText.Contains("v"))
                {
                    return "batteryvoltage.png";
                }
                else if (OnCharge)
                {
                    return "charging.png";
                }
                else if (BatteryLevel >= 0 && BatteryLevel <= 100)
                {
                    if (BatteryLevel < 20)
                    {
                        return "lowbattery.png";
                    }
                    else if (BatteryLevel >= 85)
                    {
                        return "fullbattery.png";
                    }
                    else if (BatteryLevel >= 60)
                    {
                        return "threequartersbattery.png";
                    }
                    else if (BatteryLevel >= 40)
                    {
                        return "halfbattery.png";
                    }
                    else
                    {
                        return "quarterbattery.png";
                    }
                }
                else
                {
                    return "";
                }

            }
        }

        /// <summary>
        /// Same bands as BatteryIcon, but it ignores BatteryLevelText, and its full,
        /// three-quarters, half and quarter icons use the "2" file variants. Charging and low
        /// battery share the list icons.
        /// </summary>
        public string BatteryIconMap
        {
            get
            {
                if (OnCharge)
                {
                    return "charging.png";
                }
                else if (BatteryLevel >= 0 && BatteryLevel <= 100 &&
                    BatteryLevel >= 0 && BatteryLevel <= 100)
                {
                    if (BatteryLevel < 20)
                    {
                        return "lowbattery.png";
                    }
                    else if (BatteryLevel >= 85)
                    {
                        return "fullbattery2.png";
                    }
                    else if (BatteryLevel >= 60)
                    {
                        return "threequartersbattery2.png";
                    }
                    else if (BatteryLevel >= 40)
                    {
                        return "halfbattery2.png";
                    }
                    else
                    {
                        return "quarterbattery2.png";
                    }
                }
                else
                {
                    return "";
                }

            }
        }

        public string DeviceInfo { get; set; }

        /// <summary>
        /// Built by the SpeedKPH setter, with units chosen at that moment.
        /// </summary>
        public string SpeedStr
        {
            get
            {
                return mSpeedStr;
            }
        }

        /// <summary>
        /// Built by the Heading setter from the compass sectors.
        /// </summary>
        public string HeadingStr
        {
            get
            {
                return mHeadingStr;
            }
        }

        /// <summary>
        /// Example: PositionType Hybrid with PositionAccuracy 25 gives "    GSM/Wifi 25m",
        /// including the four leading spaces. Any unlisted PositionType is labelled as GPS.
        /// </summary>
        public string AccuracyStr
        {
            get
            {
                switch (PositionType)
                {
                    case PositionTypes.GPS:
                        mAccuracyStr = "    GPS ";
                        break;
                    case PositionTypes.GSM:
                        mAccuracyStr = "    GSM ";
                        break;
                    case PositionTypes.Hybrid:
                        mAccuracyStr = "    GSM/Wifi ";
                        break;
                    case PositionTypes.Triangulated:
                        mAccuracyStr = "    LBS ";
                        break;
                    case PositionTypes.Bluetooth:
                        mAccuracyStr = "    BT ";
                        break;
                    default:
                        mAccuracyStr = "    GPS ";
                        break;
                }

                mAccuracyStr = mAccuracyStr + this.PositionAccuracy.ToString() + "m";

                return mAccuracyStr;
            }
        }

        /// <summary>
        /// Parses LastCommTime with the current culture and reformats it with
        /// App.Api.DateTimeFormat. If the text is null or does not match the pattern, TryParseExact
        /// leaves DateTime.MinValue, and that minimum date is what gets formatted.
        /// </summary>
        public string LastCommTimeString
        {
            get 
            {
                DateTime result = new DateTime();
                DateTime.TryParseExact(LastCommTime, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out result);
                return result.ToString(App.Api.DateTimeFormat);
            }

        }

        /// <summary>
        /// Same parse-and-format rule as LastCommTimeString, applied to LastGPSFix, including the
        /// DateTime.MinValue result on a failed parse.
        /// </summary>
        public string LastGPSFixTimeString
        {
            get
            {
                DateTime result = new DateTime();
                DateTime.TryParseExact(LastGPSFix, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out result);
                return result.ToString(App.Api.DateTimeFormat);
            }
        }


        /// <summary>
        /// Copies the values of Device into this instance through the setters, so change-checked
        /// properties notify only on real changes. SpeedKPH and Heading always notify. Only the
        /// properties assigned here are copied, so members such as UID, dbID and DeviceType keep
        /// their current values. Icon handling comes last and is awaited, so the returned task
        /// completes only after the list, status and map images have been loaded or have failed to
        /// load.
        /// </summary>
        public async Task UpdateDevice(CMDevice Device, bool ForceUpdate)
        {

            this.Lat = Device.Lat;
            this.Lon = Device.Lon;
            this.Address = Device.Address;
            this.LatLonText = Device.LatLonText;
            this.LastCommTime = Device.LastCommTime;

            this.StatusText = Device.StatusText;
            this.GPSAccuracyText = Device.GPSAccuracyText;
            this.LastGPSFix = Device.LastGPSFix;
            this.BatteryLevelText = Device.BatteryLevelText;
            this.BatteryLevel = Device.BatteryLevel;
            this.GPSAccuracy = Device.GPSAccuracy;
            this.LastCommandText = Device.LastCommandText;
            this.Heading = Device.Heading;
            this.SpeedKPH = Device.SpeedKPH;
            this.PositionType = Device.PositionType;
            this.PositionAccuracy = Device.PositionAccuracy;
            this.BatteryLevelIconColor = Device.BatteryLevelIconColor;
            this.BatteryLevelIconText = Device.BatteryLevelIconText;
            this.Name = Device.Name;

            this.AlertContacts = Device.AlertContacts;
            this.MaxSpeed = Device.MaxSpeed;
            this.LowBatteryLevel = Device.LowBatteryLevel;
            this.IntervalString = Device.IntervalString;

            this.CommandPassword = Device.CommandPassword;

            this.Heading = Device.Heading;
            this.StatusColor = Device.StatusColor;
            this.HeadingString = Device.HeadingString;

            this.DSTEnabled = Device.DSTEnabled;
            this.TimeOffset = Device.TimeOffset;

            this.SubscriptionExpiration = Device.SubscriptionExpiration;
            this.AvailableCommands = Device.AvailableCommands;
            this.ExpirationDisplay = Device.ExpirationDisplay;
            this.OnCharge = Device.OnCharge;

            this.Status = Device.Status;

            this.Notes = Device.Notes;

            this.UseServerForMapIcon = Device.UseServerForMapIcon;

            this.AuxTxt = Device.AuxTxt;

            this.DeviceInfo = Device.DeviceInfo;

            // May raise AppOptionsChanged when the options value differs.
            this.AppOptions = Device.AppOptions;


            // With ForceUpdate and an equal value, the reassignment is a no-op because the setter
            // ignores equal values. ForceUpdate really matters only for the image-loading blocks
            // below.
            if (this.IconLocationList != Device.IconLocationList || ForceUpdate)
            {
                // Assigned before the list base block because the server fallback there reads
                // this.IconLocationList as the icon's location.
                this.IconLocationList = Device.IconLocationList;
            }

            if (this.IconLocationListBase != Device.IconLocationListBase || ForceUpdate)
            {
                this.IconLocationListBase = Device.IconLocationListBase;

                
                // Embedded "deviceicons" resources are tried first, then the server using the base
                // name and the list location. If both return null, ListImageSource keeps its
                // previous image.
                byte[] img = await ImageSourceToByteArrayAsync("deviceicons", IconLocationListBase);
                if (img == null)
                {
                    img = await App.Api.GetImage(this.IconLocationListBase, this.IconLocationList);
                }

                if (img != null)
                {
                    // The lambda captures this call's local img, so each ImageSource keeps its own
                    // bytes. Assigning through the property raises ListImageSource.
                    this.ListImageSource = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(img);
                    });
                }
                
            }


            // Assigned before the status base block, which passes this.StatusIcon to GetImage as
            // the fallback location.
            if (this.StatusIcon != Device.StatusIcon || ForceUpdate)
            {
                this.StatusIcon = Device.StatusIcon;
            }

            if (this.StatusIconBase != Device.StatusIconBase || ForceUpdate)
            {
                // Writes the device name with the old and new base names to an attached debugger
                // before the old value is overwritten.
                Debugger.Log(0, "debugout", Name + "-" + StatusIconBase + " - " + Device.StatusIconBase);
                this.StatusIconBase = Device.StatusIconBase;

                // Status images are looked up in the embedded "trail" folder before falling back
                // to the server. StatusImageSource is left unchanged if neither source has bytes.
                byte[] trailImg = await ImageSourceToByteArrayAsync("trail", StatusIconBase);
                if (trailImg == null)
                {
                    trailImg = await App.Api.GetImage(this.StatusIconBase, this.StatusIcon);
                }

                if (trailImg != null)
                {
                    this.StatusImageSource = ImageSource.FromStream(() =>
                    {
                        return new MemoryStream(trailImg);
                    });
                }
                
            }

            // Set before IconLocationMap so that UpdateIconLocationMapBase passes the new base
            // name to the server. A change to the base name alone, without ForceUpdate, does not
            // reload the map image.
            if (this.IconLocationMapBase != Device.IconLocationMapBase || ForceUpdate)
            {
                this.IconLocationMapBase = Device.IconLocationMapBase;
            }

            if (this.IconLocationMap != Device.IconLocationMap || ForceUpdate)
            {
                this.IconLocationMap = Device.IconLocationMap;                
                // Awaited, so map bytes and the IconChanged event are in place before UpdateDevice
                // finishes.
                await this.UpdateIconLocationMapBase();
            }

            // Going through the setter raises MotionAlarmChanged only when the flag actually
            // flips.
            if (this.MotionAlarmEnabled != Device.MotionAlarmEnabled || ForceUpdate)
            {
                this.MotionAlarmEnabled = Device.MotionAlarmEnabled;
            }

        }//update device

        public List<Data> History { get; set; }
        public List<UserMessagesObj> MessageHistory { get; set; }

        /// <summary>
        /// Reads an embedded resource named
        /// "SolbeTro.Resources.Images.&lt;subfolder&gt;.&lt;icon&gt;", with the subfolder
        /// lower-cased. Returns null if there is no such resource. Any exception also yields null,
        /// for example a null SubFolder.
        /// </summary>
        private async Task<byte[]> ImageSourceToByteArrayAsync(string SubFolder, string Icon)
        {
            // Contains no await, so it runs synchronously and hands back an already completed
            // task.
            try
            {
                // Example: SubFolder "Trail" with Icon "car.png" looks up
                // "SolbeTro.Resources.Images.trail.car.png". Only the folder is lower-cased, so
                // the icon name must match the resource's case.
                using var stream = Assembly.GetExecutingAssembly().
                   GetManifestResourceStream("SolbeTro.Resources.Images." + SubFolder.ToLower() + "." + Icon);
                if (stream != null)
                {
                    // The buffer is sized from the resource stream's Length and filled by a single
                    // Read from the start.
                    var bytes = new byte[(int)stream.Length];
                    stream.Read(bytes, 0, bytes.Length);

                    return bytes;
                }
                else
                {
                    return null;
                }
            } 
            catch (Exception e)
            {
                return null;
            }
        }
    }




}
