using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Newtonsoft.Json.Linq;
using CommunityToolkit.Maui.Alerts;
using Shared;
using System.Threading.Tasks;
using System.IO;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace SolbeTro;

public partial class EditFencesPage : ContentPage
{
    /// <summary>
    /// Reads the web map's centre. Returns null if the page is not ready, the script returns
    /// nothing or no comma, or parsing throws.
    /// </summary>
    private async Task<Location?> GetPosition()
    {
        string? lGet = null;
        Location? lPoint = null;

        try
        {
            if (mPageReady)
            {
                lGet = await webMap.EvaluateJavaScriptAsync("GetCenter()");
            }
            // The script result is expected as "lat,lng". Only the first two parts are read, so
            // any extra parts are ignored.
            if (!string.IsNullOrEmpty(lGet) && lGet.Contains(","))
            {
                string[] lParts = lGet.Split(",");
                lPoint = new Location() { Latitude = Convert.ToDouble(lParts[0]), Longitude = Convert.ToDouble(lParts[1]) };
            }
        }
        catch (Exception)
        {
        }

        return lPoint;
    }

    private async Task SetPosition(int ID, double Latitude, double Longitude)
    {
        try
        {
            if (mPageReady)
            {
                // The doubles are interpolated with the current culture. A comma decimal separator
                // would change the script's argument count.
                await webMap.EvaluateJavaScriptAsync($"SelectFence({ID}, {Latitude}, {Longitude})");
            }
        }
        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Async void, so callers cannot await it. Every failure is swallowed by the catch, and
    /// IsEditing is only set when the script returns a non-empty result.
    /// </summary>
    private async void NewFence(string Shape, string UsePostcode)
    {
        string? lResult = null;

        try
        {
            if (mPageReady && mNewFence is not null)
            {

                // Only this exact prompt text triggers a search. Any other non-empty answer except
                // "Cancel" keeps the existing Path[0].
                if (UsePostcode == "Search for a postcode")
                {
                    string? lPromptResult = await DisplayPromptAsync("Search for a postcode", "", "OK", "Cancel");

                    if (string.IsNullOrEmpty(lPromptResult) == true)
                    {
                        CancelEdit();
                        return;
                    }

                    Location? lLocation = await App.Api.SearchAddress(lPromptResult);

                    if (lLocation == null)
                    {
                        await DisplayAlert("", "No location data found", "OK");
                        CancelEdit();
                        return;
                    }

                    // Assumes Path already holds at least one point. An empty Path throws into the
                    // catch and nothing is drawn.
                    mNewFence.Path[0] = lLocation;
                    await SetPosition(0, lLocation.Latitude, lLocation.Longitude);
                }
							else if (string.IsNullOrEmpty(UsePostcode) == true || UsePostcode == "Cancel")
                {
                    CancelEdit();
                    return;
                }

                if (Shape == "Circle")
                {
                    lResult = await webMap.EvaluateJavaScriptAsync($"NewCircle({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude}, {mNewFence.RadiusMetres}, 0)");
                }
                else if (Shape == "Polygon")
                {
                    mNewFence.Radius = 0;
                    // Moves the centre down by 0.0025 and left by 0.005, making it the south-west
                    // corner. For example, centre 51.5, -0.1 becomes 51.4975, -0.105.
                    mNewFence.Path[0] = new Location() { Latitude = mNewFence.Path[0].Latitude - 0.0025, Longitude = mNewFence.Path[0].Longitude - 0.005 };
                    // Each later corner is offset from the new Path[0], so this order must stay.
                    // The result is a 0.005 by 0.01 degree rectangle around the original centre.
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude + 0.005, Longitude = mNewFence.Path[0].Longitude });
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude + 0.005, Longitude = mNewFence.Path[0].Longitude + 0.01 });
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude, Longitude = mNewFence.Path[0].Longitude + 0.01 });

                    // Path is sent as a JSON array literal straight into the script call.
                    string lData = Newtonsoft.Json.JsonConvert.SerializeObject(mNewFence.Path);
                    lResult = await webMap.EvaluateJavaScriptAsync($"NewPolygon({lData}, 0)");
                }
                else if (Shape == "Marker")
                {
                    lResult = await webMap.EvaluateJavaScriptAsync($"NewMarker({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude}, 0)");
                }

                if (!string.IsNullOrEmpty(lResult))
                {
                    IsEditing = true;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private async void EditFence(Fence f)
    {
        try
        {
            if (mPageReady)
            {

                string lResult = await webMap.EvaluateJavaScriptAsync($"EditFence({f.DBID})");
            }
        }
        catch (Exception)
        {
        }
    }
    private async void CancelEdit()
    {
        try
        {
            // Clears both fences before calling the script, so local state resets even when the
            // page is not ready.
            mNewFence = null;
            mEditFence = null;
            if (mPageReady)
            {
                string lResult = await webMap.EvaluateJavaScriptAsync("CancelEdit()");
            }
        }
        catch (Exception)
        {
        }
    }

    private async void ClearFences()
    {
        try
        {
            if (mPageReady)
            {
                string lResult = await webMap.EvaluateJavaScriptAsync("ClearFences()");
            }
        }
        catch (Exception)
        {
        }

    }

    private async void SwitchShape()
    {
        try
        {
            if (mPageReady && mNewFence is not null )
            {
                string lResult = await webMap.EvaluateJavaScriptAsync($"SwitchShape({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude})");
            }
        }
        catch (Exception)
        {
        }

    }

    private async Task<Fence?> GetActiveFence()
    {
        Fence? lResult = null;

        try
        {
            if (mPageReady)
            {
                string? lGet = await webMap.EvaluateJavaScriptAsync("GetActiveFence()");

                if (!string.IsNullOrEmpty(lGet))
                {
                    // Strips every backslash so the escaped JSON string from the script can be
                    // parsed. This also removes backslashes that belong inside the data.
                    lGet = lGet.Replace("\\", "");
                    lResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Fence>(lGet);

                }
            }
        }
        catch (Exception)
        {
        }

        return lResult;
    }
}
