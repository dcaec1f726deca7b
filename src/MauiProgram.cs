using SolbeTro.Controls;

namespace SolbeTro
{
    public static class MauiProgram
    {
        /// <summary>
        /// The host calls this to build the app.
        /// </summary>
        public static MauiApp CreateMauiApp()
        {
            // The brand's default server, the first of ServerUrlPage's list.
            WebHelpers.DefaultUrl = "https://api.fleetlink.example/";

            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
#if ANDROID
            builder.ConfigureMauiHandlers(handlers => handlers.AddHandler<CustomDatePicker, CustomDatePickerHandler>());
#endif
            // UsedMap takes its map from here.
            DependencyService.Register<Microsoft.Maui.Maps.IMap, CMMap>();

            return builder.Build();
        }
    }
}
