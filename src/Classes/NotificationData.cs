/*
 * JSON shape in which NotificationOptions wraps one NotificationData under a "data" key carrying
 * endpoint, auth, UID and IsMobile.
 */
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace SolbeTro.Classes { 
    public class NotificationOptions
    {
        public NotificationData data { get; set; }
    }
    public class NotificationData
    {
        public Endpoint endpoint { get; set; }
        public Auth auth { get; set; }
        [JsonProperty("UID")]
        public string UID { get; set; }
        [JsonProperty("IsMobile")]
        public bool IsMobile { get; set; }
    }
}
