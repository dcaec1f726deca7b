/*
 * Picks the first page of the app window and builds a reusable list cell template. CreateWindow
 * sends users with a stored PIN to the PIN page and others to LoginPage, which waits for stored
 * data, sets the settings flags from the cache and picks the alternate or main page. Each
 * templated cell shows a caption, grey status text and a switch bound to the item's Label,
 * SwitchText and Value.
 */
using Newtonsoft.Json;
using System;
using SolbeTro.Interfaces;
using SolbeTro.Services;
using SolbeTro.Views;
using Microsoft.Maui.ApplicationModel;
using static SolbeTro.Services.NotificationService;

namespace SolbeTro
{
    public partial class App : Application
    {
        /// <summary>
        /// Volatile so a write from one thread is seen by reads on other threads; it stays empty
        /// until assigned.
        /// </summary>
        public static volatile string OneSignalPlayerId = "";
        public int SyncPeriod = 30;

        protected override Window CreateWindow(IActivationState? activationState)
        {
            // An empty PIN opens the login page directly; any other value sends the user through
            // the PIN login page first.
            if (SettingsService.Current.UserPin.Equals(""))
                return new Window(LoginPage());
            else
                return new Window(new LoginPinPage(false));
        }

        /// <summary>
        /// Loads the cache, whose "App Settings Enabled" switch turns on every AppSettingsEnum
        /// setting, and gives the login page those settings choose.
        /// </summary>
        public Page LoginPage()
        {
            // Wait blocks until storage is loaded, so the next line reads stored cache values; a
            // failed load is rethrown here inside an AggregateException.
            Api.Storage.LoadFromStorage().Wait();
            // With the switch on, all three flags are set; with it off, mAppSettings is 0 and
            // every flag is clear.
            mAppSettings = Api.Cache.AppSettings ? (int)(AppSettingsEnum.AltLogin | AppSettingsEnum.UserMessages | AppSettingsEnum.Fences) : 0;
            return AltLoginEnabled ? new AltLoginPage() : new MainPage();
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
        }
        
        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// The factory runs once per created cell, so each row gets its own grid, labels and
        /// switch.
        /// </summary>
        private DataTemplate CreateSwitchCellTemplate()
        {
            return new DataTemplate(() =>
            {
                // The caption takes the remaining width, then a fixed 10-unit gap, then the status
                // text and the switch sized to their content.
                var grid = new Grid
                {
                    Margin = new Thickness(10, 5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10) },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                // The unboxing cast needs NormalFontSize in Resources as a double, or creating the
                // cell throws.
                var captionLabel = new Label
                {
                    FontSize = (double)Resources["NormalFontSize"],
                    TextColor = Colors.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(captionLabel, 0);
                captionLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                grid.Children.Add(captionLabel);

                var switchTextLabel = new Label
                {
                    FontSize = (double)Resources["NormalFontSize"],
                    TextColor = Color.FromArgb("#8F8F8F"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(switchTextLabel, 2);
                switchTextLabel.SetBinding(Label.TextProperty, new Binding("SwitchText", BindingMode.OneWay));
                grid.Children.Add(switchTextLabel);

                var valueSwitch = new Switch
                {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(valueSwitch, 3);
                // TwoWay so toggling the switch writes the new state back to the item's Value.
                valueSwitch.SetBinding(Switch.IsToggledProperty, new Binding("Value", BindingMode.TwoWay));
                grid.Children.Add(valueSwitch);

                var content = new ContentView
                {
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Content = grid
                };

                return new ViewCell { View = content };
            });
        }
    }
}
