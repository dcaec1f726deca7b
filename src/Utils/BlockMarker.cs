using Microsoft.Maui.Controls.Maps;
using System.Text;

namespace SolbeTro.Utils
{
    /// <summary>
    /// A pin read back from its encoded string by MarkerHelper.DecodeMarker.
    /// </summary>
    public class BlockMarker : Pin
    {
    }

    public static class TextBytes
    {
        /// <summary>
        /// The text as UTF-8 bytes.
        /// </summary>
        public static byte[] Encode(this string Text)
        {
            return Encoding.UTF8.GetBytes(Text);
        }

        /// <summary>
        /// UTF-8 bytes back to text.
        /// </summary>
        public static string Decode(this byte[] Bytes)
        {
            return Encoding.UTF8.GetString(Bytes);
        }
    }
}
