/*
 * Converts a map pin to Base64 text of colon-separated fields (position, address, label, type code
 * 0 to 3) and back. EncodeMarker writes the text; DecodeMarker returns a BlockMarker, while Parse
 * and ParseMarker return a plain Pin. All readers use the writer's field order and type codes, and
 * malformed text ends in an exception, not a null result.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using SolbeTro.Models;

namespace SolbeTro.Utils
{
	/// <summary>
	/// Offers functions to serealize and desealize <see cref="Microsoft.Maui.Controls.Maps.Pin"/>s from strings
	/// </summary>
	public static class MarkerHelper
	{


		/// <summary>
		/// Base64 encode the <see cref="Microsoft.Maui.Controls.Maps.Pin"/>s properties
		/// </summary>
		public static string EncodeMarker(Pin pin)
		{
			// Invariant culture keeps '.' as the decimal mark, so the ',' between latitude and
			// longitude stays unambiguous: 42.5 and 23.3 give "42.5,23.3".
			var position = string.Format(CultureInfo.InvariantCulture, "{0},{1}", pin.Location.Latitude, pin.Location.Longitude);
			// A null address or label is written as empty, and every reader turns it back into
			// null. Neither may contain ':', the field separator.
			var address = pin.Address ?? "";
			var label = pin.Label ?? "";
			var type = pin.Type switch
			{
				PinType.Generic => 0,
				PinType.Place => 1,
				PinType.SavedPin => 2,
				PinType.SearchResult => 3,
				_ => throw new Exception("Invalid PinType"),
			};

			// The trailing ':' makes five parts on split, the last one empty: a Generic pin at
			// 42.5,23.3 with no texts gives "42.5,23.3:::0:".
			return Convert.ToBase64String((new StringBuilder())
				.Append(position).Append(':')
				.Append(address).Append(':')
				.Append(label).Append(':')
				.Append(type).Append(':')
				.ToString().Encode());
		}

		public static BlockMarker DecodeMarker(string str)
		{ // ${LAT},${LON}:${address}:${label}:${type}:
				var marker = new BlockMarker();
				// Four or more parts are accepted, so this also reads text without the trailing
				// ':'. Parts past the fourth are ignored.
				var data = Convert.FromBase64String(str).Decode().Split(':');
				if(data.Length < 4) throw new Exception("Invalid marker string");

				// A position with no comma throws IndexOutOfRangeException at position[1], and
				// non-numeric text throws FormatException.
				var position = (Array.ConvertAll(data[0].Split(','), s => double.Parse(s, CultureInfo.InvariantCulture)))!;
				marker.Location = new(position[0], position[1]);
				try { 
					marker.Address = (data[1].Length == 0) ? null : data[1]; } 
				catch { }
				
				marker.Label = (data[2].Length == 0) ? null : data[2];
				marker.Type = data[3] switch
				{
						"0" => PinType.Generic,
						"1" => PinType.Place,
						"2" => PinType.SavedPin,
						"3" => PinType.SearchResult,
						_ => throw new Exception("Invalid PinType"),
				};

				return marker;
		}
		/// <summary>
		/// Gives the same result as ParseMarker, but its exceptions include the rejected input or
		/// type code.
		/// </summary>
		public static Pin? Parse(string str)
		{
			// Requires exactly the four fields and the empty part after the closing ':' that
			// EncodeMarker writes. Any other count ends at the exception below.
			if (Convert.FromBase64String(str).Decode().Split(':') is string[] { Length: 5 } data)
			{
				var position = (Array.ConvertAll(data[0].Split(','), s => double.Parse(s, CultureInfo.InvariantCulture)))!;
				return new Pin
				{
					Location = new(position[0], position[1]),
					Address = (data[1].Length == 0) ? null : data[1],
					Label = (data[2].Length == 0) ? null : data[2],
					Type = data[3] switch
					{
						"0" => PinType.Generic,
						"1" => PinType.Place,
						"2" => PinType.SavedPin,
						"3" => PinType.SearchResult,
						_ => throw new Exception("Invalid PinType <" + data[3] + ">"),
					},
				};
			}
			throw new Exception("Invalid marker string <"+str+">");
		}
		/// <summary>
		/// Deserialize a <see cref="Pin"/>
		/// </summary>
		public static Pin? ParseMarker(string strmarker)
		{
			if (Convert.FromBase64String(strmarker).Decode().Split(':') is string[] { Length: 5 } data)
			{
				var position = (Array.ConvertAll(data[0].Split(','), s => double.Parse(s, CultureInfo.InvariantCulture)))!;
				return new Pin
				{
					Location = new(position[0], position[1]),
					Address = (data[1].Length == 0) ? null : data[1],
					Label = (data[2].Length == 0) ? null : data[2],
					Type = data[3] switch
					{
						"0" => PinType.Generic,
						"1" => PinType.Place,
						"2" => PinType.SavedPin,
						"3" => PinType.SearchResult,
						_ => throw new Exception("Invalid PinType"),
					},
				};
			}
			throw new Exception("Invalid marker string");
		}
	}
}
