/*
 * Declares callback signatures for location, map, device, marker, fence, route, history, setting,
 * stream and debug events. Each returns void and passes the changed object, list or values as
 * arguments.
 */
using System.Collections.Generic;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Controls.Maps;


namespace SolbeTro
{
    public delegate void CurrentLocationChangedHandler(Coordinates Location);
    public delegate void MapFeaturesHandler(bool ShowTraffic, bool StartStopOnly);
    /// <summary>
    /// The position, motion alarm, device selected and icon changed callbacks share one signature
    /// that takes a single CMDevice.
    /// </summary>
    public delegate void PositionChangedHandler(CMDevice Device);
    public delegate void MotionAlarmChangedHandler(CMDevice Device);
    public delegate void MarkerMovedHandler(CMMarker Marker);
    public delegate void DeviceSelectedHandler(CMDevice Device);
    public delegate void FenceSelectedHandler(Fence Fence);
    public delegate void OtherUsersHandler(List<AppUserLocations> Users);
    public delegate void FencesUpdatedHandler(List<Fence> Fences);
    public delegate void CenterChangedHandler(Microsoft.Maui.Devices.Sensors.Location Center);
    public delegate void RouteUpdatedHandler(List<Location> Route);
    public delegate void HistoryUpdatedHandler(List<Data> History);
    public delegate void SettingChangedHandler(int Mode, BaseModel Setting);
    /// <summary>
    /// StreamFinished defaults to false, so an invocation may pass only the channel number.
    /// </summary>
    public delegate void StreamAvailableHandler(int Channel, bool StreamFinished = false);
    public delegate void IconChangedHandler(CMDevice Device);
    public delegate void MarkerUpdatedHandler(CMMarker Marker);
    public delegate void DebugMessageHandler(string Message);

}
