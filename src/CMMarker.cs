/*
 * A map pin with app-specific data: database id, text, radius, user and fence flags, a bindable
 * ImageSource, raw image bytes and an accuracy colour chosen from its position type. Setting
 * PositionType picks an AccuracyColor hex string, and AccuracyColors parses that string into
 * bytes. The marker raises MarkerUpdated when Image is set or Update is called, and
 * PositionChanged when Move is called.
 */
namespace SolbeTro
{
    public class CMMarker : Microsoft.Maui.Controls.Maps.Pin
    {
        /// <summary>
        /// Bindable, with a null default and one-way binding, so ImageSource is null until it is
        /// set or bound.
        /// </summary>
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(CMMarker), default(ImageSource), BindingMode.OneWay, default(BindableProperty.ValidateValueDelegate), default(BindableProperty.BindingPropertyChangedDelegate), default(BindableProperty.BindingPropertyChangingDelegate), default(BindableProperty.CoerceValueDelegate), default(BindableProperty.CreateDefaultValueDelegate));

        public int DBID {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
        public string Subtitle
        {
            get;
            set;
        }
        public int Radius
        {
            get;
            set;
        }
        public bool IsUser
        {
            get;
            set;
        }
        public bool IsFence {
            get;
            set;
        }
        private PositionTypes mPositionType;
        public PositionTypes PositionType
        {
            get
            {
                return mPositionType;
            }
            // Each assignment overwrites AccuracyColor, so a colour set directly before is lost.
            // Any value not listed in the switch gets the default colour.
            set
            {
                mPositionType = value;
                switch (mPositionType)
                {
                    case PositionTypes.GSM:
                        {
                            AccuracyColor = "#77F09175";
                            break;
                        }
                    case PositionTypes.Triangulated:
                        {
                            AccuracyColor = "#77FFAA17";
                            break;
                        }
                    case PositionTypes.Wifi:
                        {
                            AccuracyColor = "#77FFC000";
                            break;
                        }
                    case PositionTypes.Bluetooth:
                        {
                            AccuracyColor = "#770070C0";
                            break;
                        }
                    case PositionTypes.Hybrid:
                        {
                            AccuracyColor = "#776547FD";
                            break;
                        }
                    default:
                        {
                            AccuracyColor = "#775CB85C";
                            break;
                        }
                }
            }
        }
        public void SelectFence(Fence Fence)
        {

        }
        /// <summary>
        /// Null until PositionType or this setter assigns it, and while it is null AccuracyColors
        /// returns null.
        /// </summary>
        public string AccuracyColor
        {
            get;
            set;
        }
        public byte[] AccuracyColors
        {
            // Skips the leading '#' and converts each following pair of hex digits to one byte.
            // Example: "#11223344" has length 9, so charCount is 8 and the array holds 4 bytes; i
            // = 1, 3, 5, 7 reads "11", "22", "33" and "44" into indices 0 to 3. A new array is
            // built on every read.
            get
            {
                byte[] colors = null;
                if (AccuracyColor != null)
                {
                    int charCount = AccuracyColor.Length - 1;
                    colors = new byte[charCount / 2];
                    for (int i = 1; i <= charCount; i += 2)
                    {
                        colors[i / 2] = Convert.ToByte(AccuracyColor.Substring(i, 2), 16);
                    }
                }
                return colors;
            }
        }
        public bool IsVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Does not change Position itself; it only notifies PositionChanged subscribers, so set
        /// the position first.
        /// </summary>
        public void Move()
        {
            if (PositionChanged != null)
                PositionChanged(this);
        }


        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)GetValue(ImageSourceProperty);
            }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }

        

        public event MarkerUpdatedHandler MarkerUpdated;
        public event MarkerMovedHandler PositionChanged;

        private byte[] mImage;
        public byte[] Image { get
            {
                return mImage;
            }
            // Every assignment raises MarkerUpdated, even when the same array is assigned again.
            set
            {
                mImage = value;
                if (MarkerUpdated != null)
                    MarkerUpdated(this);
            }
        }
        public string Url { get; set; }

        /// <summary>
        /// Raises MarkerUpdated on demand, for changes to properties whose setters raise nothing.
        /// </summary>
        public void Update()
        {
            if (MarkerUpdated != null)
                MarkerUpdated(this);
        }

    }
    

}
