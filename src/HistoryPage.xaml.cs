using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Devices;
using SolbeTro.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls.Maps;
#if ANDROID
using Android.Views.Animations;
using Microsoft.Maui.Platform;

#endif
namespace SolbeTro;
public partial class HistoryPage : ContentPage
{
    #region Variables
    bool mSatellite;
    private bool _isUnfocusing;
    private DateTime SelDate;
    public List<Data> HistoryData { get; set; } = new List<Data>();
    bool mStartStopOnly;
    private List<Fence> _fence = new List<Fence>();
    private List<CMMarker> _pins = new List<CMMarker>();
    private bool initload = true;
    public List<Fence> Fences
    {
        get { return _fence; }
        set
        {
            _fence = value;
            OnPropertyChanged(nameof(Fences));
        }
    }
    public List<CMMarker> Pins
    {
        get { return _pins; }
        set
        {
            _pins = value;
            OnPropertyChanged(nameof(Pins));
        }
    }
    #endregion Variables
    public HistoryPage()
    {
        InitializeComponent();
        LoadPage();
    }
    private void LoadPage()
    {
        TapGestureRecognizer GestureRecognizer = new TapGestureRecognizer();
        HistoryMap.BindingContext = this;
        GestureRecognizer = new TapGestureRecognizer();
        GestureRecognizer.Tapped += Report_Tapped;
        imgReport.GestureRecognizers.Add(GestureRecognizer);
        GestureRecognizer = new TapGestureRecognizer();
        GestureRecognizer.Tapped += Replay_Tapped;
        imgReplay.GestureRecognizers.Add(GestureRecognizer);
        GestureRecognizer = new TapGestureRecognizer();
        GestureRecognizer.Tapped += MapType_Tapped;
        imgMapType.GestureRecognizers.Add(GestureRecognizer);
        Location point = App.Api.SelectedDevice == null ? new Location(0, 0) : new Location(App.Api.SelectedDevice.Lat, App.Api.SelectedDevice.Lon);
        HistoryMap.MoveToRegion(MapSpan.FromCenterAndRadius(point, Distance.FromMiles(150)));
        imgMapType.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.SatelliteBase64(mSatellite))));
        HistoryMap.IsReplayMap = true;
        imgReport.IsVisible = true;
        dtpHistory.DateSelected += DtpHistory_DateSelected;
        dtpHistory.HandlerChanged += DtpHistory_HandlerChanged;
        dtpHistory.OkPressed += DtpHistory_OkPressed;
        dtpHistory.Unfocused += DtpHistory_Unfocused;
    }
    private void DtpHistory_Unfocused(object sender, FocusEventArgs e)
    {
    }
    private void DtpHistory_OkPressed(object sender, DateChangedEventArgs e)
    {
        GetHistory(dtpHistory.Date.Value);
    }
    private void DtpHistory_HandlerChanged(object sender, EventArgs e)
    {
        dtpHistory.Open();
    }
    private void DtpHistory_DateSelected(object sender, DateChangedEventArgs e)
    {
    }
    private void MapType_Tapped(object sender, EventArgs e)
    {
        try
        {
            mSatellite = !mSatellite;
            if (mSatellite)
            {
                HistoryMap.MapType = MapType.Satellite;
            }
            else
            {
                HistoryMap.MapType = MapType.Street;
            }
            imgMapType.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.SatelliteBase64(mSatellite))));
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while attempting to change map type", LogItemTypeEnum.General);
        }
    }
    void Report_Tapped(object sender, EventArgs e)
    {
        HistoryMap.IsVisible = false;
        lvwHistory.IsVisible = true;
        imgReplay.IsVisible = true;
        imgReport.IsVisible = false;
    }
    void Replay_Tapped(object sender, EventArgs e)
    {
        HistoryMap.IsVisible = true;
        lvwHistory.IsVisible = false;
        imgReport.IsVisible = true;
        imgReplay.IsVisible = false;
    }
    void Back_Tapped(object sender, EventArgs e)
    {
        Application.Current.MainPage.Navigation.PopModalAsync();
    }
    private void dtpHistory_DateSelected(object sender, DateChangedEventArgs e)
    {
    }
    public bool IsStartStopOnly { get; set; }
    private async void GetHistory(DateTime ForDate)
    {
        try
        {
            Loading.IsRunning = true;
            HistoryData = new List<Data>();
            if (await App.Api.History(App.Api.SelectedDevice, ForDate))
            {
                if (IsStartStopOnly)
                {
                    HistoryData = App.Api.SelectedDevice.History.Where(x => x.msgtype == MessageType.Start || x.msgtype == MessageType.Stop).OrderBy(x => x.dt).ToList();
                }
                else
                {
                    HistoryData = App.Api.SelectedDevice.History.ToList();
                }
                if (IsStartStopOnly)
                {
                    lvwHistory.ItemsSource = App.Api.SelectedDevice.History.Where(x => x.msgtype == MessageType.Start || x.msgtype == MessageType.Stop).OrderBy(x => x.dt);
                }
                else
                {
                    lvwHistory.ItemsSource = App.Api.SelectedDevice.History.OrderBy(x => x.dt);
                }
 
            }
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while getting the history", LogItemTypeEnum.General);
        }
        finally
        {
            Loading.IsRunning = false;
        }
        _ = await UpdateMapHistory();
    }
    public async Task<bool> UpdateMapHistory()
    {
        HistoryMap.SetAsHistory();
        List<Location> HistLocations = new List<Location>();
        Double lowestLat = Double.MaxValue;
        Double lowestLng = Double.MaxValue;
        Double highestLat = Double.MinValue;
        Double highestLng = Double.MinValue;

        Double maxDistanceInKM = 1;
        int iCount = 0;
        try
        {
            HistoryMap.MapElements.Clear();
            HistoryMap.Clear();
            HistoryMap.ClearAccuracies();
            if (HistoryMap != null)
            {
                Pins.Clear();
                if (HistoryData != null)
                {
                    string DistUnits = App.Api.DistanceUnits;
                    foreach (Data d in HistoryData)
                    {
                        if (!mStartStopOnly || d.msgtype == MessageType.Start || d.msgtype == MessageType.Stop)
                        {
                            CMMarker fm = new CMMarker();
                            fm.Location = new Location { Latitude = d.Lat, Longitude = d.Lon };
                            fm.Label = d.msgtype.ToString() + " - " + d.PositionAt + " - " + d.SpeedStr;
                            fm.Address = d.Location;
                            switch (d.msgtype)
                            {
                                case MessageType.Start:
                                    fm.Image = Convert.FromBase64String(App.StartBase64);
                                    break;
                                case MessageType.Stop:
                                    fm.Image = Convert.FromBase64String(App.StopBase64);
                                    break;
                                case MessageType.Locate:
                                case MessageType.CheckIn:
                                    fm.Image = Convert.FromBase64String(App.HeartbeatBase64);
                                    break;
                                case MessageType.PluggedIn:
                                    fm.Image = Convert.FromBase64String(App.PluggedInBase64);
                                    break;
                                case MessageType.Unplugged:
                                    fm.Image = Convert.FromBase64String(App.UnpluggedBase64);
                                    break;
                                case MessageType.Position:
                                    fm.Image = Convert.FromBase64String(d.HeadingBase64);
                                    break;
                                default:
                                    fm.Image = Convert.FromBase64String(App.PositionBase64);
                                    break;
                            }
                            Pins.Add(fm);
                        }
                        HistLocations.Add(new Location { Latitude = d.Lat, Longitude = d.Lon });
                        lowestLat = Math.Min(d.Lat, lowestLat);
                        highestLat = Math.Max(d.Lat, highestLat);
                        lowestLng = Math.Min(d.Lon, lowestLng);
                        highestLng = Math.Max(d.Lon, highestLng);
                        iCount += 1;
                    }
                    double centreLat = (lowestLat + highestLat) / 2;
                    double centreLng = (lowestLng + highestLng) / 2;
                    var polyline = new Polyline
                    {
                        StrokeColor = Colors.OrangeRed,
                        StrokeWidth = 5
                    };
                    foreach (Location l in HistLocations)
                    {
                        polyline.Geopath.Add(l);
                    }
                    HistoryMap.MapElements.Add(polyline);
                    //  calculate a zoom level for the distance calculated
                    var llDist1 = CMMap.GetDistance(centreLat, centreLng, lowestLat, lowestLng);
                    var llDist2 = CMMap.GetDistance(centreLat, centreLng, lowestLat, highestLng);
                    var llDist3 = CMMap.GetDistance(centreLat, centreLng, highestLat, lowestLng);
                    var llDist4 = CMMap.GetDistance(centreLat, centreLng, highestLat, highestLng);
                    maxDistanceInKM = Math.Max(llDist1, Math.Max(llDist2, Math.Max(llDist3, llDist4))) * 1.2;
                    if (HistoryData.Count > 0)
                    {
                        if (maxDistanceInKM == 0)
                        {
                            maxDistanceInKM = 1;
                        }
                        Dispatcher.Dispatch(() =>
                        {
                            HistoryMap.MoveToRegion(MapSpan.FromCenterAndRadius(new Location(centreLat, centreLng),
                                Distance.FromKilometers(maxDistanceInKM)));
                        });
                    }
                    else
                    {
                        await App.MakeToast("No history data", CommunityToolkit.Maui.Core.ToastDuration.Long);
                    }
                }
            }
        }
        catch (Exception ex)
        { 
         ex.ToString();
        }
        HistoryMap.DrawMapObjects();
        return true;
    }
    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        dtpHistory.Focus();
    }

    private void Switch_Toggled(object sender, ToggledEventArgs e)
    {
        lblFilter.Text = e.Value ? "Start/Stop" : "All";
        IsStartStopOnly = (e.Value);
        GetHistory(dtpHistory.Date.Value);
    }
    private void ContentPage_Disappearing(object sender, EventArgs e)
    {
        if (ApiAccess.IsIOSSwipe)
        {
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
    }
}
