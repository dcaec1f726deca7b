using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics.Text;
using System;
using Microsoft.Maui.Graphics;
using System.Net.Sockets;
using Microsoft.Maui.Controls.Maps;
using System.Security.Cryptography;
using CommunityToolkit.Maui.Views;
using OneSignalSDK.DotNet.Core.Debug;
using OneSignalSDK.DotNet.Core.Iam;
using System.Reflection.Metadata;
using Microsoft.Maui.ApplicationModel;
using System.Security.Policy;
#if ANDROID
using static Java.Util.Jar.Attributes;
#endif
using System.Numerics;


namespace SolbeTro;

public partial class MapPage : ContentPage
{
    private Grid MainGrid;
    private Label lblBanner;
    private Grid DeviceGrid;
    private Entry txtSearch;
    private Image imgClearFilter;
    private Label imgAllDevices;
    private Label imgSettings;
    private CollectionView lvwDevices;
    private Grid MapGrid;
    private Label imgBack;
    private Picker cmbDevices;
    private Label imgDevice;
    private Label imgHistory;
    private Label imgCommands;
    private Label imgMessages;
    private CMMap MainMap;
    private Image imgArm;
    private Image imgFollow;
    private Image imgMapType;
    private Image imgTraffic;
    private Image imgRoute;
    private Image imgStreet;
    private Image imgFence;
    private Image imgCamera;
    private StackLayout MapInstructions;
    private StackLayout MapFences;
    private StackLayout MapDevStatusIcons;
    private Image imgSpeed;
    private Image imgHeading;
    /// <summary>
    /// Holds the accuracy text and icon; it starts hidden.
    /// </summary>
    private Grid grdAccuracy;
    private Image imgAccuracy;
    private Image imgInterval;
    private Image imgAuxData;
    private ActivityIndicator actLoading;

    /// <summary>
    /// Builds the page in code: a banner row over a content row where the device list and the map
    /// view share row 1, with only the device list visible at start. The loading indicator is added
    /// last and spans both rows, so it draws above either view.
    /// </summary>
    private void InitializeComponent()
    {
        Appearing += ContentPage_Appearing;
        Title = "MapPage";

        MainGrid = new Grid();
        MainGrid.HorizontalOptions = LayoutOptions.Fill;
        MainGrid.VerticalOptions = LayoutOptions.Fill;
        MainGrid.RowSpacing = 0;
        MainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MainGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));

        lblBanner = new Label();
        Grid.SetColumn(lblBanner, 0);
        Grid.SetRow(lblBanner, 0);
        lblBanner.IsVisible = false;
        lblBanner.HorizontalOptions = LayoutOptions.Fill;
        lblBanner.VerticalOptions = LayoutOptions.Center;
        lblBanner.BackgroundColor = Colors.Red;
        MainGrid.Children.Add(lblBanner);

        // Device list
        DeviceGrid = new Grid();
        DeviceGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
        DeviceGrid.VerticalOptions = LayoutOptions.FillAndExpand;
        DeviceGrid.IsVisible = true;
        Grid.SetColumn(DeviceGrid, 0);
        Grid.SetRow(DeviceGrid, 1);
        DeviceGrid.Padding = new Thickness(0, 0, 0, 0);
        DeviceGrid.Margin = new Thickness(0, 0, 0, 0);
        DeviceGrid.RowSpacing = 0;
        DeviceGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(50)));
        DeviceGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        DeviceGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        DeviceGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        DeviceGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        DeviceGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));

        txtSearch = new Entry();
        txtSearch.Placeholder = "Search";
        txtSearch.FontSize = 14;
        Grid.SetColumn(txtSearch, 0);
        Grid.SetRow(txtSearch, 0);
        Grid.SetColumnSpan(txtSearch, 2);
        txtSearch.Margin = new Thickness(0, 5, 0, 0);
        txtSearch.VerticalOptions = LayoutOptions.Fill;
        txtSearch.HorizontalOptions = LayoutOptions.Fill;
        DeviceGrid.Children.Add(txtSearch);

        imgClearFilter = new Image();
        Grid.SetColumn(imgClearFilter, 1);
        Grid.SetRow(imgClearFilter, 0);
        imgClearFilter.HorizontalOptions = LayoutOptions.End;
        imgClearFilter.VerticalOptions = LayoutOptions.Center;
        imgClearFilter.HeightRequest = 20;
        imgClearFilter.WidthRequest = 20;
        imgClearFilter.IsVisible = false;
        DeviceGrid.Children.Add(imgClearFilter);

        imgAllDevices = new Label();
        imgAllDevices.Text = "\uF0AC";
        Grid.SetRow(imgAllDevices, 0);
        Grid.SetColumn(imgAllDevices, 2);
        imgAllDevices.FontFamily = "FontAwesome";
        imgAllDevices.FontSize = 24;
        imgAllDevices.HorizontalOptions = LayoutOptions.Center;
        imgAllDevices.VerticalOptions = LayoutOptions.Center;
        DeviceGrid.Children.Add(imgAllDevices);

        imgSettings = new Label();
        imgSettings.Text = "\uF013";
        Grid.SetRow(imgSettings, 0);
        Grid.SetColumn(imgSettings, 3);
        imgSettings.FontFamily = "FontAwesome";
        imgSettings.FontSize = 24;
        imgSettings.HorizontalOptions = LayoutOptions.Center;
        imgSettings.VerticalOptions = LayoutOptions.Center;
        DeviceGrid.Children.Add(imgSettings);

        lvwDevices = new CollectionView();
        Grid.SetRow(lvwDevices, 1);
        Grid.SetColumnSpan(lvwDevices, 4);
        lvwDevices.HorizontalOptions = LayoutOptions.FillAndExpand;
        lvwDevices.SelectionMode = SelectionMode.Single;
        lvwDevices.VerticalOptions = LayoutOptions.FillAndExpand;
        DeviceGrid.Children.Add(lvwDevices);

        MainGrid.Children.Add(DeviceGrid);

        // Map view
        MapGrid = new Grid();
        MapGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
        MapGrid.VerticalOptions = LayoutOptions.FillAndExpand;
        MapGrid.IsVisible = false;
        Grid.SetColumn(MapGrid, 0);
        Grid.SetRow(MapGrid, 1);
        MapGrid.Padding = new Thickness(0, 0, 0, 0);
        MapGrid.Margin = new Thickness(0, 0, 0, 0);
        MapGrid.RowSpacing = 0;
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(50)));
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        MapGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(40)));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        MapGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        imgBack = new Label();
        imgBack.Text = "\uF060";
        Grid.SetRow(imgBack, 0);
        Grid.SetColumn(imgBack, 0);
        imgBack.FontFamily = "FontAwesome";
        imgBack.FontSize = 24;
        imgBack.HorizontalOptions = LayoutOptions.Center;
        imgBack.VerticalOptions = LayoutOptions.Center;
        TapGestureRecognizer backTap = new TapGestureRecognizer();
        backTap.Tapped += Back_Tapped;
        imgBack.GestureRecognizers.Add(backTap);
        MapGrid.Children.Add(imgBack);

        Entry hiddenEntry = new Entry();
        hiddenEntry.Opacity = 0;
        Grid.SetRow(hiddenEntry, 0);
        Grid.SetColumn(hiddenEntry, 1);
        hiddenEntry.VerticalOptions = LayoutOptions.Center;
        hiddenEntry.HorizontalOptions = LayoutOptions.End;
        MapGrid.Children.Add(hiddenEntry);

        cmbDevices = new Picker();
        Grid.SetColumn(cmbDevices, 1);
        Grid.SetRow(cmbDevices, 0);
        cmbDevices.HeightRequest = 50;
        cmbDevices.HorizontalOptions = LayoutOptions.Fill;
        cmbDevices.VerticalOptions = LayoutOptions.Center;
        cmbDevices.BackgroundColor = Colors.Transparent;
        MapGrid.Children.Add(cmbDevices);

        imgDevice = new Label();
        imgDevice.Text = "\uF013";
        Grid.SetRow(imgDevice, 0);
        Grid.SetColumn(imgDevice, 2);
        imgDevice.FontFamily = "FontAwesome";
        imgDevice.FontSize = 24;
        imgDevice.HorizontalOptions = LayoutOptions.Center;
        imgDevice.VerticalOptions = LayoutOptions.Center;
        MapGrid.Children.Add(imgDevice);

        imgHistory = new Label();
        imgHistory.Text = "\uE453";
        Grid.SetRow(imgHistory, 0);
        Grid.SetColumn(imgHistory, 3);
        imgHistory.FontFamily = "FontAwesome";
        imgHistory.FontSize = 24;
        imgHistory.HorizontalOptions = LayoutOptions.Center;
        imgHistory.VerticalOptions = LayoutOptions.Center;
        MapGrid.Children.Add(imgHistory);

        imgCommands = new Label();
        imgCommands.Text = "\uE20A";
        Grid.SetRow(imgCommands, 0);
        Grid.SetColumn(imgCommands, 4);
        imgCommands.FontFamily = "FontAwesome";
        imgCommands.FontSize = 24;
        imgCommands.HorizontalOptions = LayoutOptions.Center;
        imgCommands.VerticalOptions = LayoutOptions.Center;
        MapGrid.Children.Add(imgCommands);

        imgMessages = new Label();
        imgMessages.Text = "\uF01C";
        Grid.SetRow(imgMessages, 0);
        Grid.SetColumn(imgMessages, 5);
        imgMessages.IsVisible = false;
        imgMessages.FontFamily = "FontAwesome";
        imgMessages.FontSize = 24;
        imgMessages.HorizontalOptions = LayoutOptions.Center;
        imgMessages.VerticalOptions = LayoutOptions.Center;
        MapGrid.Children.Add(imgMessages);

        Label lblExpiration = new Label();
        Grid.SetRow(lblExpiration, 2);
        Grid.SetColumnSpan(lblExpiration, 6);
        lblExpiration.Padding = new Thickness(10, 0, 0, 0);
        lblExpiration.SetBinding(Label.TextProperty, "ExpirationStatus");
        lblExpiration.SetBinding(VisualElement.IsVisibleProperty, "ExpirationVisible");
        lblExpiration.SetBinding(VisualElement.BackgroundColorProperty, "ExpirationDisplay");
        lblExpiration.FontSize = 12;
        lblExpiration.HeightRequest = 20;
        lblExpiration.HorizontalOptions = LayoutOptions.Fill;
        lblExpiration.HorizontalTextAlignment = TextAlignment.Start;
        lblExpiration.VerticalTextAlignment = TextAlignment.Center;
        lblExpiration.TextColor = Colors.White;
        MapGrid.Children.Add(lblExpiration);

        // Address
        Grid gridAddress = new Grid();
        Grid.SetRow(gridAddress, 3);
        Grid.SetColumnSpan(gridAddress, 6);
        gridAddress.HorizontalOptions = LayoutOptions.Fill;
        gridAddress.Padding = new Thickness(3, 3, 3, 3);
        gridAddress.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
        gridAddress.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        Label lblAddressIcon = new Label();
        lblAddressIcon.Text = "\uF015";
        Grid.SetRow(lblAddressIcon, 0);
        lblAddressIcon.FontFamily = "FontAwesome";
        lblAddressIcon.FontSize = 18;
        lblAddressIcon.HorizontalOptions = LayoutOptions.Center;
        lblAddressIcon.VerticalOptions = LayoutOptions.Center;
        gridAddress.Children.Add(lblAddressIcon);

        Label lblAddress = new Label();
        lblAddress.SetBinding(Label.TextProperty, "Address");
        Grid.SetColumn(lblAddress, 1);
        lblAddress.FontSize = 12;
        lblAddress.HorizontalOptions = LayoutOptions.Fill;
        lblAddress.VerticalOptions = LayoutOptions.Fill;
        lblAddress.HorizontalTextAlignment = TextAlignment.Start;
        lblAddress.VerticalTextAlignment = TextAlignment.Center;
        gridAddress.Children.Add(lblAddress);

        MapGrid.Children.Add(gridAddress);

        // Position
        Grid gridLatLon = new Grid();
        Grid.SetRow(gridLatLon, 4);
        Grid.SetColumnSpan(gridLatLon, 6);
        gridLatLon.Padding = new Thickness(3, 3, 3, 3);
        gridLatLon.HorizontalOptions = LayoutOptions.Fill;
        gridLatLon.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
        gridLatLon.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

        Label lblLatLonIcon = new Label();
        lblLatLonIcon.Text = "\uF3C5";
        Grid.SetRow(lblLatLonIcon, 0);
        lblLatLonIcon.FontFamily = "FontAwesome";
        lblLatLonIcon.FontSize = 18;
        lblLatLonIcon.HorizontalOptions = LayoutOptions.Center;
        lblLatLonIcon.VerticalOptions = LayoutOptions.Center;
        gridLatLon.Children.Add(lblLatLonIcon);

        Label lblLatLon = new Label();
        lblLatLon.SetBinding(Label.TextProperty, "LatLonText");
        Grid.SetColumn(lblLatLon, 1);
        lblLatLon.Margin = new Thickness(0, 0, 0, 0);
        lblLatLon.FontSize = 12;
        lblLatLon.HorizontalOptions = LayoutOptions.Fill;
        lblLatLon.HorizontalTextAlignment = TextAlignment.Start;
        lblLatLon.VerticalTextAlignment = TextAlignment.Center;
        gridLatLon.Children.Add(lblLatLon);

        MapGrid.Children.Add(gridLatLon);

        // Last communication and status
        Grid gridComm = new Grid();
        Grid.SetColumn(gridComm, 0);
        Grid.SetRow(gridComm, 5);
        Grid.SetColumnSpan(gridComm, 6);
        gridComm.HorizontalOptions = LayoutOptions.Fill;
        gridComm.SetValue(VisualElement.BackgroundColorProperty, Application.Current!.Resources["BackgroundColorInvert"]);
        gridComm.Padding = new Thickness(3, 0, 3, 0);
        gridComm.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
        gridComm.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        gridComm.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

        Label lblCommIcon = new Label();
        lblCommIcon.Text = "\uF133";
        lblCommIcon.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        Grid.SetRow(lblCommIcon, 0);
        lblCommIcon.FontFamily = "FontAwesome";
        lblCommIcon.FontSize = 24;
        lblCommIcon.HorizontalOptions = LayoutOptions.Center;
        lblCommIcon.VerticalOptions = LayoutOptions.Center;
        gridComm.Children.Add(lblCommIcon);

        Label lblLastComm = new Label();
        lblLastComm.SetBinding(Label.TextProperty, "LastCommTimeString");
        Grid.SetColumn(lblLastComm, 1);
        lblLastComm.TextColor = Color.FromArgb("#FF9600");
        lblLastComm.Margin = new Thickness(0, 0, 0, 0);
        lblLastComm.FontSize = 12;
        lblLastComm.HeightRequest = 20;
        lblLastComm.HorizontalOptions = LayoutOptions.Start;
        lblLastComm.HorizontalTextAlignment = TextAlignment.Start;
        lblLastComm.VerticalTextAlignment = TextAlignment.Center;
        gridComm.Children.Add(lblLastComm);

        StackLayout stackStatus = new StackLayout();
        stackStatus.Orientation = StackOrientation.Horizontal;
        Grid.SetColumn(stackStatus, 2);
        stackStatus.BackgroundColor = Colors.White;
        stackStatus.HorizontalOptions = LayoutOptions.End;

        Label lblStatusIcon = new Label();
        lblStatusIcon.Text = "\uF05A";
        lblStatusIcon.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        Grid.SetRow(lblStatusIcon, 0);
        lblStatusIcon.Margin = new Thickness(5, 0, 0, 0);
        lblStatusIcon.FontFamily = "FontAwesome";
        lblStatusIcon.FontSize = 20;
        lblStatusIcon.HorizontalOptions = LayoutOptions.Start;
        lblStatusIcon.VerticalOptions = LayoutOptions.Center;
        stackStatus.Children.Add(lblStatusIcon);

        Label lblStatus = new Label();
        lblStatus.SetBinding(Label.TextProperty, "StatusText");
        lblStatus.Margin = new Thickness(5, 0, 0, 0);
        lblStatus.FontSize = 12;
        lblStatus.HeightRequest = 20;
        lblStatus.HorizontalOptions = LayoutOptions.Start;
        lblStatus.HorizontalTextAlignment = TextAlignment.Start;
        lblStatus.VerticalTextAlignment = TextAlignment.Center;
        lblStatus.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        stackStatus.Children.Add(lblStatus);

        gridComm.Children.Add(stackStatus);

        StackLayout stackAuxData = new StackLayout();
        stackAuxData.Orientation = StackOrientation.Horizontal;
        Grid.SetColumn(stackAuxData, 2);
        stackAuxData.SetBinding(VisualElement.IsVisibleProperty, "AuxDataVisible");
        stackAuxData.BackgroundColor = Colors.White;
        stackAuxData.HorizontalOptions = LayoutOptions.End;

        Label lblAuxData = new Label();
        lblAuxData.SetBinding(Label.TextProperty, "AuxDataString");
        lblAuxData.Margin = new Thickness(0, 0, 0, 0);
        lblAuxData.FontSize = 12;
        lblAuxData.HeightRequest = 20;
        lblAuxData.HorizontalOptions = LayoutOptions.End;
        lblAuxData.HorizontalTextAlignment = TextAlignment.Start;
        lblAuxData.VerticalTextAlignment = TextAlignment.Center;
        lblAuxData.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        stackAuxData.Children.Add(lblAuxData);

        gridComm.Children.Add(stackAuxData);

        MapGrid.Children.Add(gridComm);

        // Last GPS fix, accuracy and battery
        Grid gridGps = new Grid();
        Grid.SetColumn(gridGps, 0);
        Grid.SetRow(gridGps, 6);
        Grid.SetColumnSpan(gridGps, 6);
        gridGps.HorizontalOptions = LayoutOptions.Fill;
        gridGps.SetValue(VisualElement.BackgroundColorProperty, Application.Current!.Resources["BackgroundColorInvert"]);
        gridGps.Padding = new Thickness(3, 3, 3, 3);
        gridGps.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));
        gridGps.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        gridGps.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

        Label lblGpsIcon = new Label();
        lblGpsIcon.Text = "\uF133";
        lblGpsIcon.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        Grid.SetRow(lblGpsIcon, 0);
        lblGpsIcon.Margin = new Thickness(5, 0, 0, 0);
        lblGpsIcon.FontFamily = "FontAwesome";
        lblGpsIcon.FontSize = 20;
        lblGpsIcon.HorizontalOptions = LayoutOptions.Start;
        lblGpsIcon.VerticalOptions = LayoutOptions.Center;
        gridGps.Children.Add(lblGpsIcon);

        Label lblLastGpsFix = new Label();
        lblLastGpsFix.SetBinding(Label.TextProperty, "LastGPSFixTimeString");
        Grid.SetColumn(lblLastGpsFix, 1);
        lblLastGpsFix.Margin = new Thickness(0, 0, 0, 0);
        lblLastGpsFix.FontSize = 12;
        lblLastGpsFix.HeightRequest = 20;
        lblLastGpsFix.HorizontalOptions = LayoutOptions.Start;
        lblLastGpsFix.VerticalTextAlignment = TextAlignment.Center;
        lblLastGpsFix.BackgroundColor = Colors.White;
        lblLastGpsFix.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        gridGps.Children.Add(lblLastGpsFix);

        StackLayout stackBattery = new StackLayout();
        stackBattery.Orientation = StackOrientation.Horizontal;
        Grid.SetColumn(stackBattery, 2);
        stackBattery.HorizontalOptions = LayoutOptions.End;

        Grid gridBattery = new Grid();
        gridBattery.BackgroundColor = Colors.Transparent;
        gridBattery.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(90)));
        gridBattery.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(50)));
        gridBattery.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(30)));

        Label lblGpsAccuracy = new Label();
        Grid.SetColumn(lblGpsAccuracy, 0);
        lblGpsAccuracy.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        lblGpsAccuracy.SetBinding(Label.TextProperty, "GPSAccuracyText", BindingMode.OneWay);
        lblGpsAccuracy.FontSize = 15;
        lblGpsAccuracy.HorizontalOptions = LayoutOptions.Start;
        gridBattery.Children.Add(lblGpsAccuracy);

        Label lblBatteryLevel = new Label();
        Grid.SetColumn(lblBatteryLevel, 1);
        lblBatteryLevel.SetValue(Label.TextColorProperty, Application.Current!.Resources["TextInvert"]);
        lblBatteryLevel.SetBinding(Label.TextProperty, "BatteryLevelText", BindingMode.OneWay);
        lblBatteryLevel.FontSize = 15;
        lblBatteryLevel.HorizontalOptions = LayoutOptions.End;
        gridBattery.Children.Add(lblBatteryLevel);

        Label lblBatteryIcon = new Label();
        Grid.SetColumn(lblBatteryIcon, 2);
        lblBatteryIcon.SetBinding(VisualElement.IsVisibleProperty, "ShowBatteryIcon", BindingMode.OneWay);
        lblBatteryIcon.SetBinding(Label.TextProperty, "BatteryLevelIconText");
        lblBatteryIcon.SetBinding(Label.TextColorProperty, "BatteryLevelIconColor");
        lblBatteryIcon.Padding = new Thickness(5, 0, 2, 0);
        lblBatteryIcon.FontFamily = "FontAwesome";
        lblBatteryIcon.FontSize = 20;
        lblBatteryIcon.HorizontalOptions = LayoutOptions.Center;
        lblBatteryIcon.VerticalOptions = LayoutOptions.Center;
        gridBattery.Children.Add(lblBatteryIcon);

        stackBattery.Children.Add(gridBattery);
        gridGps.Children.Add(stackBattery);

        MapGrid.Children.Add(gridGps);

        // Map
        MainMap = new CMMap();
        Grid.SetColumn(MainMap, 0);
        MainMap.SetBinding(CMMap.CustomPinsProperty, "Pins");
        Grid.SetRow(MainMap, 1);
        Grid.SetColumnSpan(MainMap, 6);
        MainMap.HorizontalOptions = LayoutOptions.Fill;
        MainMap.VerticalOptions = LayoutOptions.Fill;
        MainMap.IsShowingUser = false;
        MapGrid.Children.Add(MainMap);

        // Map tools
        Grid gridTools = new Grid();
        gridTools.VerticalOptions = LayoutOptions.Start;
        Grid.SetColumn(gridTools, 0);
        Grid.SetRow(gridTools, 1);
        Grid.SetColumnSpan(gridTools, 6);
        gridTools.HorizontalOptions = LayoutOptions.Start;
        gridTools.HeightRequest = 110;
        gridTools.Padding = new Thickness(5, 5, 0, 0);
        gridTools.BackgroundColor = Colors.Transparent;
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(45)));
        gridTools.RowDefinitions.Add(new RowDefinition(new GridLength(45)));
        gridTools.RowDefinitions.Add(new RowDefinition(new GridLength(45)));

        imgArm = new Image();
        Grid.SetColumn(imgArm, 0);
        Grid.SetRow(imgArm, 0);
        imgArm.WidthRequest = 45;
        gridTools.Children.Add(imgArm);

        imgFollow = new Image();
        Grid.SetColumn(imgFollow, 1);
        Grid.SetRow(imgFollow, 0);
        imgFollow.WidthRequest = 45;
        gridTools.Children.Add(imgFollow);

        imgMapType = new Image();
        Grid.SetColumn(imgMapType, 2);
        Grid.SetRow(imgMapType, 0);
        imgMapType.WidthRequest = 45;
        gridTools.Children.Add(imgMapType);

        imgTraffic = new Image();
        Grid.SetColumn(imgTraffic, 3);
        Grid.SetRow(imgTraffic, 0);
        imgTraffic.WidthRequest = 45;
        gridTools.Children.Add(imgTraffic);

        imgRoute = new Image();
        Grid.SetColumn(imgRoute, 4);
        Grid.SetRow(imgRoute, 0);
        imgRoute.WidthRequest = 45;
        gridTools.Children.Add(imgRoute);

        imgStreet = new Image();
        Grid.SetColumn(imgStreet, 5);
        Grid.SetRow(imgStreet, 0);
        imgStreet.WidthRequest = 45;
        gridTools.Children.Add(imgStreet);

        imgFence = new Image();
        Grid.SetColumn(imgFence, 0);
        Grid.SetRow(imgFence, 1);
        imgFence.WidthRequest = 45;
        gridTools.Children.Add(imgFence);

        imgCamera = new Image();
        Grid.SetColumn(imgCamera, 1);
        Grid.SetRow(imgCamera, 1);
        imgCamera.WidthRequest = 45;
        gridTools.Children.Add(imgCamera);

        MapGrid.Children.Add(gridTools);

        // Instructions and fences buttons
        StackLayout stackButtons = new StackLayout();
        Grid.SetColumn(stackButtons, 0);
        Grid.SetRow(stackButtons, 1);
        Grid.SetColumnSpan(stackButtons, 6);
        stackButtons.Orientation = StackOrientation.Horizontal;
        stackButtons.VerticalOptions = LayoutOptions.End;
        stackButtons.HorizontalOptions = LayoutOptions.Start;
        stackButtons.Padding = new Thickness(5, 0, 0, 35);

        MapInstructions = new StackLayout();
        MapInstructions.Orientation = StackOrientation.Horizontal;
        MapInstructions.IsVisible = false;
        Button btnInstructions = new Button();
        btnInstructions.Text = "Instructions";
        btnInstructions.Clicked += Instructions_Clicked;
        btnInstructions.Padding = new Thickness(5, 0, 5, 0);
        MapInstructions.Children.Add(btnInstructions);
        stackButtons.Children.Add(MapInstructions);

        MapFences = new StackLayout();
        MapFences.Orientation = StackOrientation.Horizontal;
        MapFences.IsVisible = false;
        Button btnFences = new Button();
        btnFences.Text = "Fences";
        btnFences.Clicked += MapFences_Clicked;
        btnFences.Padding = new Thickness(5, 0, 5, 0);
        MapFences.Children.Add(btnFences);
        stackButtons.Children.Add(MapFences);

        MapGrid.Children.Add(stackButtons);

        // Device status icons
        MapDevStatusIcons = new StackLayout();
        MapDevStatusIcons.Orientation = StackOrientation.Horizontal;
        Grid.SetColumn(MapDevStatusIcons, 0);
        Grid.SetRow(MapDevStatusIcons, 1);
        Grid.SetColumnSpan(MapDevStatusIcons, 6);
        MapDevStatusIcons.VerticalOptions = LayoutOptions.End;
        MapDevStatusIcons.HorizontalOptions = LayoutOptions.Start;
        MapDevStatusIcons.Padding = new Thickness(5, 0, 0, 5);
        MapDevStatusIcons.BackgroundColor = Colors.Transparent;

        Grid gridSpeed = new Grid();
        gridSpeed.WidthRequest = 65;
        gridSpeed.HeightRequest = 30;
        gridSpeed.BackgroundColor = Colors.Transparent;

        Label lblSpeed = new Label();
        lblSpeed.SetValue(VisualElement.BackgroundProperty, Application.Current!.Resources["BackgroundColor"]);
        lblSpeed.SetBinding(Label.TextProperty, "SpeedStr");
        lblSpeed.WidthRequest = 55;
        lblSpeed.HeightRequest = 16;
        lblSpeed.HorizontalTextAlignment = TextAlignment.End;
        lblSpeed.VerticalTextAlignment = TextAlignment.Center;
        lblSpeed.FontSize = 10;
        lblSpeed.HorizontalOptions = LayoutOptions.Start;
        lblSpeed.Padding = new Thickness(0, 0, 5, 0);
        lblSpeed.VerticalOptions = LayoutOptions.Center;
        lblSpeed.Margin = new Thickness(10, 0, 0, 0);
        gridSpeed.Children.Add(lblSpeed);

        imgSpeed = new Image();
        imgSpeed.WidthRequest = 20;
        imgSpeed.HeightRequest = 20;
        imgSpeed.HorizontalOptions = LayoutOptions.Start;
        imgSpeed.Source = ImageSource.FromFile("speed.png");
        gridSpeed.Children.Add(imgSpeed);

        MapDevStatusIcons.Children.Add(gridSpeed);

        Grid gridHeading = new Grid();
        gridHeading.WidthRequest = 60;
        gridHeading.HeightRequest = 30;
        gridHeading.BackgroundColor = Colors.Transparent;

        Label lblHeading = new Label();
        lblHeading.SetValue(VisualElement.BackgroundProperty, Application.Current!.Resources["BackgroundColor"]);
        lblHeading.SetBinding(Label.TextProperty, "HeadingStr");
        lblHeading.WidthRequest = 50;
        lblHeading.HeightRequest = 16;
        lblHeading.HorizontalTextAlignment = TextAlignment.End;
        lblHeading.VerticalTextAlignment = TextAlignment.Center;
        lblHeading.FontSize = 10;
        lblHeading.HorizontalOptions = LayoutOptions.Start;
        lblHeading.Padding = new Thickness(0, 0, 5, 0);
        lblHeading.VerticalOptions = LayoutOptions.Center;
        lblHeading.Margin = new Thickness(10, 0, 0, 0);
        gridHeading.Children.Add(lblHeading);

        imgHeading = new Image();
        imgHeading.WidthRequest = 20;
        imgHeading.HeightRequest = 20;
        imgHeading.HorizontalOptions = LayoutOptions.Start;
        imgHeading.Source = ImageSource.FromFile("compass.png");
        gridHeading.Children.Add(imgHeading);

        MapDevStatusIcons.Children.Add(gridHeading);

        grdAccuracy = new Grid();
        grdAccuracy.IsVisible = false;
        grdAccuracy.HeightRequest = 30;
        grdAccuracy.BackgroundColor = Colors.Transparent;

        Label lblAccuracyText = new Label();
        lblAccuracyText.SetValue(VisualElement.BackgroundProperty, Application.Current!.Resources["BackgroundColor"]);
        lblAccuracyText.SetBinding(Label.TextProperty, "AccuracyStr");
        lblAccuracyText.HeightRequest = 16;
        lblAccuracyText.HorizontalTextAlignment = TextAlignment.End;
        lblAccuracyText.VerticalTextAlignment = TextAlignment.Center;
        lblAccuracyText.FontSize = 10;
        lblAccuracyText.HorizontalOptions = LayoutOptions.Start;
        lblAccuracyText.VerticalOptions = LayoutOptions.Center;
        lblAccuracyText.Padding = new Thickness(0, 0, 5, 0);
        lblAccuracyText.Margin = new Thickness(10, 0, 0, 0);
        grdAccuracy.Children.Add(lblAccuracyText);

        imgAccuracy = new Image();
        imgAccuracy.WidthRequest = 20;
        imgAccuracy.HeightRequest = 20;
        imgAccuracy.HorizontalOptions = LayoutOptions.Start;
        imgAccuracy.Source = ImageSource.FromFile("compass.png");
        grdAccuracy.Children.Add(imgAccuracy);

        MapDevStatusIcons.Children.Add(grdAccuracy);

        Grid gridInterval = new Grid();
        gridInterval.WidthRequest = 60;
        gridInterval.HeightRequest = 30;
        gridInterval.SetBinding(VisualElement.IsVisibleProperty, "IntervalStringVisible");
        gridInterval.BackgroundColor = Colors.Transparent;

        Label lblInterval = new Label();
        lblInterval.SetValue(VisualElement.BackgroundProperty, Application.Current!.Resources["BackgroundColor"]);
        lblInterval.SetBinding(Label.TextProperty, "IntervalString");
        lblInterval.WidthRequest = 50;
        lblInterval.HeightRequest = 16;
        lblInterval.FontSize = 10;
        lblInterval.HorizontalTextAlignment = TextAlignment.End;
        lblInterval.VerticalTextAlignment = TextAlignment.Center;
        lblInterval.HorizontalOptions = LayoutOptions.Start;
        lblInterval.Padding = new Thickness(0, 0, 5, 0);
        lblInterval.VerticalOptions = LayoutOptions.Center;
        lblInterval.Margin = new Thickness(10, 0, 0, 0);
        gridInterval.Children.Add(lblInterval);

        imgInterval = new Image();
        imgInterval.HeightRequest = 20;
        imgInterval.WidthRequest = 20;
        imgInterval.HorizontalOptions = LayoutOptions.Start;
        imgInterval.Source = ImageSource.FromFile("interval.png");
        gridInterval.Children.Add(imgInterval);

        MapDevStatusIcons.Children.Add(gridInterval);

        Grid gridAuxData = new Grid();
        gridAuxData.WidthRequest = 100;
        gridAuxData.HeightRequest = 30;
        gridAuxData.SetBinding(VisualElement.IsVisibleProperty, "AuxDataVisible");
        gridAuxData.BackgroundColor = Colors.Transparent;

        Label lblAuxDataText = new Label();
        lblAuxDataText.SetValue(VisualElement.BackgroundProperty, Application.Current!.Resources["BackgroundColor"]);
        lblAuxDataText.SetBinding(Label.TextProperty, "AuxDataString");
        lblAuxDataText.WidthRequest = 90;
        lblAuxDataText.HeightRequest = 16;
        lblAuxDataText.FontSize = 10;
        lblAuxDataText.HorizontalTextAlignment = TextAlignment.End;
        lblAuxDataText.VerticalTextAlignment = TextAlignment.Center;
        lblAuxDataText.HorizontalOptions = LayoutOptions.Start;
        lblAuxDataText.Padding = new Thickness(0, 0, 5, 0);
        lblAuxDataText.VerticalOptions = LayoutOptions.Center;
        lblAuxDataText.Margin = new Thickness(10, 0, 0, 0);
        gridAuxData.Children.Add(lblAuxDataText);

        imgAuxData = new Image();
        imgAuxData.HeightRequest = 20;
        imgAuxData.WidthRequest = 20;
        imgAuxData.HorizontalOptions = LayoutOptions.Start;
        imgAuxData.Source = ImageSource.FromFile("aux.png");
        gridAuxData.Children.Add(imgAuxData);

        MapDevStatusIcons.Children.Add(gridAuxData);

        MapGrid.Children.Add(MapDevStatusIcons);

        MainGrid.Children.Add(MapGrid);

        actLoading = new ActivityIndicator();
        Grid.SetRowSpan(actLoading, 2);
        actLoading.HorizontalOptions = LayoutOptions.Center;
        actLoading.VerticalOptions = LayoutOptions.Center;
        MainGrid.Children.Add(actLoading);

        Content = MainGrid;
    }
}
