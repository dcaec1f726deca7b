using Microsoft.Maui.Devices.Sensors;

namespace SolbeTro
{
    /// <summary>
    /// The server's answer with the account's devices.
    /// </summary>
    public class DeviceResponse
    {
        public string SessionID { get; set; }
        public List<CMDevice> Devices { get; set; }
    }

    public class PushSettingsModel
    {
        public int Value { get; set; }
        public List<PushModel> types { get; set; }
    }

    public class PushModel
    {
        public string Desc { get; set; }
        public int Bit { get; set; }
    }

    public class AlertContacts
    {
        public string Contact1 { get; set; }
        public string Contact2 { get; set; }
        public string Contact3 { get; set; }
        public List<AlertContactV2> AlertContactSettings { get; set; } = new List<AlertContactV2>();
        public List<EnableAlerts> EnabledAlerts { get; set; } = new List<EnableAlerts>();
    }

    public class AlertContactV2
    {
        public int IDX { get; set; }
        public string Contact { get; set; }
        public AlertTypesV2 AlertTypes { get; set; }
    }

    public class EnableAlerts
    {
        public string AlertName { get; set; }
        public AlertTypesV2 AlertType { get; set; }
    }

    public class Commands
    {
        public int CommandID { get; set; }
        public string CommandName { get; set; }
        public bool isVisible { get; set; } = true;
    }

    /// <summary>
    /// One history position of a device.
    /// </summary>
    public class Data
    {
        public double Lat { get; set; }
        public double Lon { get; set; }
        public MessageType msgtype { get; set; }
        public DateTime dt { get; set; }
        public string PositionAt { get; set; }
        public string Location { get; set; }
        public string SpeedStr { get; set; }
        public string DistanceStr { get; set; }
        public string HeadingBase64 { get; set; }
        public string IconLocationListBase { get; set; }
    }

    public class UserMessagesObj
    {
        public string Recipient { get; set; }
        public string Method { get; set; }
        public string MethodColor { get; set; }
        public DateTime DateAdded { get; set; }
        public string Message { get; set; }
    }

    public class Fence
    {
        public int DBID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int AlertEnter { get; set; }
        public int AlertExit { get; set; }
        public string Shape { get; set; }
        public double Radius { get; set; }
        public double RadiusMetres { get; set; }
        public List<Location> Path { get; set; } = new List<Location>();
        public List<int> Devices { get; set; } = new List<int>();
    }

    /// <summary>
    /// A device's settings page state; the page keeps the device itself, so nothing is held here.
    /// </summary>
    public class DeviceSettings
    {
    }
}

namespace SolbeTro.Classes
{
    /// <summary>
    /// Base of the stored lists; the code calls nothing on it.
    /// </summary>
    public class ListBase
    {
    }

    /// <summary>
    /// The push endpoint and its keys of a notification subscription; nothing reads them yet.
    /// </summary>
    public class Endpoint
    {
    }

    public class Auth
    {
    }
}
