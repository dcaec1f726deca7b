/*
 * Exposes one static, settable default URL string shared across the app; it starts null.
 */
using System.Net.Http;

using Newtonsoft.Json;

using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace SolbeTro
{
    public class WebHelpers
    {

        public static string DefaultUrl { get; set; }
    }
}
