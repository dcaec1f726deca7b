using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Text.Json;

namespace SolbeTro;

public partial class MapPage : ContentPage
{
    /// <summary>
    /// Async void is required for the event handler signature; exceptions from AddPin surface on
    /// the UI thread's synchronization context.
    /// </summary>
    private async void OnAddPin(System.Object sender, System.EventArgs e) => await this.AddPin((this.BindingContext as MapPageModel).Location);
}
