/*
 * Extends the MAUI map with app state (custom pins, fences, waypoints, traffic and follow flags)
 * and turns property sets and method calls into events. Most members only store a value and raise
 * a matching event, so acting on the change is left to subscribers. SetCenter queues its camera
 * move on the main thread. The SelectDevice overloads look a device up in App.Api.Devices before
 * raising DeviceSelected. GetDistance estimates the kilometres between two coordinates with a
 * flat-earth approximation.
 */
using Microsoft.Maui.Maps;

namespace SolbeTro
{
    public class CMMap : Microsoft.Maui.Controls.Maps.Map
    {
        /// <summary>
        /// The default value is null, so CustomPins stays null until a list is assigned, and Clear
        /// guards against that.
        /// </summary>
        public static readonly BindableProperty CustomPinsProperty = BindableProperty.Create("CMMarker", typeof(List<CMMarker>), typeof(CMMap), default(List<CMMarker>), BindingMode.OneWay, default(BindableProperty.ValidateValueDelegate), default(BindableProperty.BindingPropertyChangedDelegate), default(BindableProperty.BindingPropertyChangingDelegate), default(BindableProperty.CoerceValueDelegate), default(BindableProperty.CreateDefaultValueDelegate));
        /// <summary>
        /// Set on the first SetCenter call and cleared nowhere here, so CenterChanged fires once
        /// per map instance.
        /// </summary>
        bool mCentered = false;
        public event System.EventHandler MapReady;
        public event MapFeaturesHandler MapFeaturesUpdated;
        public event System.EventHandler DrawMapIcons;
        public event HistoryUpdatedHandler HistoryUpdated;
        public event RouteUpdatedHandler RouteUpdated;
        public event DeviceSelectedHandler DeviceSelected;
        public event EventHandler MapCleared;
        public event EventHandler SetAsHistoryMap;
        public event FencesUpdatedHandler FencesUpdated;
        public event EventHandler ClearPoly;
        public event FenceSelectedHandler FenceSelected;
        public event CenterChangedHandler CenterChanged;
        public List<CMMarker> CustomPins
        {
            get
            {
                return (List<CMMarker>)GetValue(CustomPinsProperty);
            }
            set
            {
                SetValue(CustomPinsProperty, value);
            }
        }
        public void OnMapReady()
        {
            MapReady?.Invoke(this, EventArgs.Empty);
        }

        bool mIsTrafficVisible;
        bool mIsFollowingMe = false;
        bool mIsStartStopOnly;
        bool sf;
        public bool ShowFences
        {
            get
            {
                return sf;
            }
            // Turning fences on sends the current mFences list, which is null if none was
            // assigned. Turning them off sends a new empty list. The event fires even when the
            // value is unchanged.
            set
            {
                sf = value;
                if (FencesUpdated != null)
                {
                    if (sf)
                        FencesUpdated(mFences);
                    else
                        FencesUpdated(new List<Fence>());
                }
            }
        }
        List<Fence> mFences;
        public List<Fence> Fences
        {
            get
            {
                return mFences;
            }
            // Assigning fences raises nothing, so set this before ShowFences, since only the
            // ShowFences setter pushes the list out.
            set
            {
                mFences = value;
            }
        }

        public bool IsReplayMap { get; set; }
        List<Data> mHistory;
        public List<Data> Waypoints
        {
            get
            {
                return mHistory;
            }
            set
            {
                // This is a reference comparison, so editing the same list and assigning it again
                // raises no HistoryUpdated.
                if (mHistory != value)
                {
                    mHistory = value;
                    if (HistoryUpdated != null)
                    {
                        HistoryUpdated(mHistory);
                    }
                }
            }
        }
        public bool IsFollowingMe
        {
            get
            {
                return mIsFollowingMe;
            }
            // Only stores the flag; no event is raised here when it changes.
            set
            {
                if (mIsFollowingMe != value)
                {
                    mIsFollowingMe = value;
                    
                }
            }
        }


        /// <summary>
        /// Like SetAsHistory and DrawMapObjects, this passes null as the event args, so handlers
        /// must not read e.
        /// </summary>
        public void ClearPolyLine()
        {
            if (ClearPoly != null)
                ClearPoly(this, null);
        }

        public void SetAsHistory()
        {
            if (SetAsHistoryMap != null)
                SetAsHistoryMap(this, null);
        }

        
        public void DrawMapObjects()
        {
            if (DrawMapIcons != null)
                DrawMapIcons(this, null);
        }

        /// <summary>
        /// Empties the existing list in place, so anything holding the same instance also sees it
        /// empty. MapCleared is raised even when there were no pins.
        /// </summary>
        public void Clear()
        {
            if (CustomPins != null)
                CustomPins.Clear();
            if (MapCleared != null)
                MapCleared(this, null);
        }
        public void ClearAccuracies()
        {

        }
        /// <summary>
        /// First throws when no device has this name, and the catch swallows it, so an unknown
        /// label does nothing. With duplicate names, the first match wins.
        /// </summary>
        public void SelectDevice(string Label)
        {
            try
            {
                CMDevice Device = App.Api.Devices.First(x => x.Name == Label);
                if (Device != null)
                    if (DeviceSelected != null)
                        DeviceSelected(Device);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same lookup as the name overload, keyed on dbID; an unmatched id is silently ignored.
        /// </summary>
        public void SelectDevice(int DBID)
        {
            try
            {
                CMDevice Device = App.Api.Devices.First(x => x.dbID == DBID);
                if (Device != null)
                    if (DeviceSelected != null)
                        DeviceSelected(Device);
            }
            catch (Exception)
            {
            }
        }

        public bool IsTrafficVisible
        {
            get
            {
                return mIsTrafficVisible;
            }
            set
            {
                // Raises MapFeaturesUpdated on every assignment, changed or not, and passes the
                // start/stop-only flag alongside.
                mIsTrafficVisible = value;
                if (MapFeaturesUpdated != null)
                    MapFeaturesUpdated(mIsTrafficVisible, mIsStartStopOnly);
            }
        }




        public void SetCenter(Microsoft.Maui.Devices.Sensors.Location Locationx, double DistanceKM)
        {
            // The work is queued on the main thread, so the map moves after this method has
            // returned.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Only the first call raises CenterChanged; later calls just move the camera.
                if (!mCentered)
                {
                    mCentered = true;

                    if (CenterChanged != null)
                        CenterChanged(Locationx);
                }
                // A null location skips the move, though a first call still raises CenterChanged
                // with it. Exceptions from MoveToRegion are caught and discarded.
                try
                {
                    if (Locationx != null)
                        this.MoveToRegion(MapSpan.FromCenterAndRadius(Locationx, Microsoft.Maui.Maps.Distance.FromKilometers(DistanceKM)));
                        
                    
                }
                catch (Exception e)
                {
                    e.ToString();
                }
            });


        }
        /// <summary>
        /// These are plain stored values; SetCenter does not update Center or Radius.
        /// </summary>
        public Microsoft.Maui.Devices.Sensors.Location Center { get; set; }
        public double Radius { get; set; }

        /// <summary>
        /// Radius in kilometres, used to turn the angular distance into kilometres.
        /// </summary>
        const double EarthRadiusKm = 6378;

        const double DegToRadian = 0.017453292519943295; // *Math.PI / 180;

        /// <summary>
        /// Treats the east-west angle, scaled by the cosine of latitude, and the north-south angle
        /// as the sides of a right triangle, then multiplies the hypotenuse by the radius. Example:
        /// from (0,0) to (0,1), x = 0.017453 and y = 0, giving about 111.3 km. The error grows as
        /// the points get farther apart.
        /// </summary>
        public static double GetDistance(double Lat1, double Long1, double Lat2, double Long2)
        {
            var dLat = Lat1 * DegToRadian;
            var dLat2 = Lat2 * DegToRadian;

            // Uses the cosine of the first point's latitude only, so swapping the points can
            // change the result slightly when the latitudes differ.
            var x = LongitudeDifference(Long2, Long1) * DegToRadian * Math.Cos(dLat);
            var y = dLat2 - dLat;

            return Math.Sqrt(x * x + y * y) * EarthRadiusKm;
        }

        static double LongitudeDifference(double degrees1, double degrees2)
        {
            // Returns the shorter way around, from 0 to 180. For 350 and 10, the difference is
            // 340, which exceeds 180, so the result is 20.
            var difference = Math.Abs(degrees1 - degrees2) % 360;
            if (difference > 180)
                difference = 360 - difference;
            return difference;
        }
    }

}
