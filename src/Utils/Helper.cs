using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using SolbeTro.Models;
using System.Runtime.InteropServices.JavaScript;
using SolbeTro.Interfaces;
using Microsoft.Maui.Controls.PlatformConfiguration;
using System.Text;
#if ANDROID
using Android.Media.Browse;
#endif

namespace SolbeTro.Utils
{
    /// <summary>Halpers
    /// </summary>
    public static class Helper
    {
        public static (uint tileSizeX, uint tileSizeY) TileSize { get; set; }
        /// <summary>
        /// Writes "Name: Value" with no quotes, comma or newline, unlike TextLineJson.
        /// </summary>
        public static void TextNoJsonLine(StringBuilder fs, string Name, string? Value)
        {
            fs.Append(Name);
            fs.Append(": ");
            fs.Append(Value);
        }
        public static void TextLineJson(StringBuilder fs, string Name, string? Value, bool isAttributes = true)
        {
            fs.Append(ProduceTextLine(Name, Value, isAttributes));
        }
        /// <summary>
        /// ("a","1") gives "a": "1", followed by a comma and newline. With isAttributes false the
        /// value is left unquoted: "a": 1, for numbers and literals. Value is inserted as given.
        /// </summary>
        public static string ProduceTextLine(string Name, string? Value, bool isAttributes = true)
        {
            if (isAttributes)
                return '\"' + Name + '\"' + ": " + '\"' + Value + '\"' + ",\n";
            return '\"' + Name + '\"' + ": " + Value + ",\n";
        }
        /// <summary>
        /// Text that does not parse, is negative, or is NaN
        /// gives 4, so "-2" gives 4 and "7.5" gives 7.5. Parsing follows the current culture.
        /// </summary>
        public static double StringToDouble(string? str)
        {
            return !double.TryParse(str, out double value) || !(value >= 0) ? 4 : value;
        }
    }
}
