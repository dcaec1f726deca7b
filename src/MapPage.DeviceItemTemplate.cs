/*
 * Builds, in code, the item template for a device list on the map page. Each item becomes a
 * borderless frame around a six-row, three-column grid whose labels, images and status dot are
 * bound by property name to the item's data. None of the bindings names a source, so each resolves
 * against the BindingContext that the list assigns to the generated frame. The constructor
 * inflates the XAML and then calls LoadPage. The template method is static and touches no page
 * state.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using SolbeTro.Models;
using SolbeTro.ViewModels;

namespace SolbeTro;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MapPage : ContentPage
{
	public MapPage()
	{
		// InitializeComponent builds the XAML-declared elements, so they already exist when
		// LoadPage runs.
		InitializeComponent();
		LoadPage();
	}

	private static DataTemplate CreateDeviceItemTemplate()
	{
		// The factory delegate runs once for each item the list instantiates, so every item gets
		// its own control tree and its own bindings.
		return new DataTemplate(() =>
		{
			// InputTransparent lets touches pass through the frame to the element behind it
			// instead of being handled by these controls.
			var frame = new Frame
			{
				InputTransparent = true,
				CornerRadius = 0f,
				Padding = new Thickness(0)
			};

			var grid = new Grid
			{
				RowSpacing = -1
			};
			// Only the grid is hidden when the item's IsVisible is false. The frame itself is not
			// bound and stays in the list.
			grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(130) });
			// Rows 0 to 2 have fixed heights of 23, 20 and 25. Rows 3 and 4 size to their content,
			// so a hidden aux or last-command label leaves its row with no height. The final row
			// adds a fixed 8 units.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(23) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8) });

			var listImage = new Image
			{
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit,
				WidthRequest = 35,
				HeightRequest = 35
			};
			Grid.SetRow(listImage, 0);
			Grid.SetColumn(listImage, 0);
			// Spanning rows 0 and 1 gives the 35-unit icon 23 + 20 - 1 = 42 units of height with
			// the -1 row spacing, so it fits in that space.
			Grid.SetRowSpan(listImage, 2);
			listImage.SetBinding(Image.SourceProperty, new Binding("ListImageSource", BindingMode.OneWay));
			grid.Children.Add(listImage);

			var statusEllipse = new Ellipse
			{
				WidthRequest = 15,
				HeightRequest = 15,
				Margin = new Thickness(0, 5, 0, 0),
				StrokeThickness = 2
			};
			Grid.SetRow(statusEllipse, 2);
			Grid.SetColumn(statusEllipse, 0);
			// Fill and stroke both use StatusColorCol, so the 15-unit dot shows as one solid
			// colour with no visible ring.
			statusEllipse.SetBinding(Shape.FillProperty, new Binding("StatusColorCol"));
			statusEllipse.SetBinding(Shape.StrokeProperty, new Binding("StatusColorCol"));
			grid.Children.Add(statusEllipse);

			var statusImage = new Image
			{
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Aspect = Aspect.AspectFit,
				WidthRequest = 30,
				HeightRequest = 30
			};
			// The image shares its cell with the ellipse and is added after it, so it draws on top
			// of the dot.
			Grid.SetRow(statusImage, 2);
			Grid.SetColumn(statusImage, 0);
			statusImage.SetBinding(Image.SourceProperty, new Binding("StatusImageSource", BindingMode.OneWay));
			grid.Children.Add(statusImage);

			var nameLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 18
			};
			Grid.SetColumn(nameLabel, 1);
			Grid.SetRow(nameLabel, 0);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Name", BindingMode.OneWay));
			grid.Children.Add(nameLabel);

			var statusLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 15
			};
			Grid.SetColumn(statusLabel, 1);
			Grid.SetRow(statusLabel, 1);
			statusLabel.SetBinding(Label.TextProperty, new Binding("StatusText", BindingMode.OneWay));
			grid.Children.Add(statusLabel);

			var addressLabel = new Label
			{
				Padding = new Thickness(0, 5, 0, 0),
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 15
			};
			Grid.SetColumn(addressLabel, 1);
			Grid.SetRow(addressLabel, 2);
			// Spanning columns 1 and 2 lets the address also use the 130-unit right column, which
			// holds nothing else in row 2.
			Grid.SetColumnSpan(addressLabel, 2);
			addressLabel.SetBinding(Label.TextProperty, new Binding("Address", BindingMode.OneWay));
			grid.Children.Add(addressLabel);

			var auxLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 15
			};
			Grid.SetColumn(auxLabel, 1);
			Grid.SetRow(auxLabel, 3);
			Grid.SetColumnSpan(auxLabel, 2);
			auxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("AuxTxtVisible", BindingMode.OneWay));
			auxLabel.SetBinding(Label.TextProperty, new Binding("AuxTxt", BindingMode.OneWay));
			grid.Children.Add(auxLabel);

			var lastCommandLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				FontSize = 15
			};
			Grid.SetColumn(lastCommandLabel, 1);
			Grid.SetRow(lastCommandLabel, 4);
			Grid.SetColumnSpan(lastCommandLabel, 2);
			// Each of these labels hides itself through its own visibility flag. Together with the
			// Auto row height, this collapses its line entirely.
			lastCommandLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LastCommandVisible", BindingMode.OneWay));
			lastCommandLabel.SetBinding(Label.TextProperty, new Binding("LastCommandText", BindingMode.OneWay));
			grid.Children.Add(lastCommandLabel);

			var lastCommTimeLabel = new Label
			{
				LineBreakMode = LineBreakMode.TailTruncation,
				TextColor = new Color(1f, 0.5882353f, 0f, 1f),
				FontSize = 12,
				HorizontalOptions = LayoutOptions.End
			};
			// This label sits in the fixed right column of the top row, end-aligned, beside the
			// name.
			Grid.SetColumn(lastCommTimeLabel, 2);
			Grid.SetRow(lastCommTimeLabel, 0);
			lastCommTimeLabel.SetBinding(Label.TextProperty, new Binding("LastCommTimeString", BindingMode.OneWay));
			grid.Children.Add(lastCommTimeLabel);

			var infoStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = LayoutOptions.End
			};
			// The info stack shares row 1 with the status label and is end-aligned, so it overlays
			// the right side of that row.
			Grid.SetColumn(infoStack, 1);
			Grid.SetColumnSpan(infoStack, 2);
			Grid.SetRow(infoStack, 1);

			var infoGrid = new Grid();
			// The fixed widths add up to 90 + 50 + 30 = 170, which exceeds the 130-unit right
			// column. The stack therefore spans columns 1 and 2 to reach into the star column.
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

			var accuracyLabel = new Label
			{
				FontSize = 15,
				HorizontalOptions = LayoutOptions.Start
			};
			Grid.SetColumn(accuracyLabel, 0);
			accuracyLabel.SetBinding(Label.TextProperty, new Binding("GPSAccuracyText", BindingMode.OneWay));
			infoGrid.Children.Add(accuracyLabel);

			var batteryLabel = new Label
			{
				FontSize = 15,
				HorizontalOptions = LayoutOptions.End
			};
			Grid.SetColumn(batteryLabel, 1);
			batteryLabel.SetBinding(Label.TextProperty, new Binding("BatteryLevelText", BindingMode.OneWay));
			infoGrid.Children.Add(batteryLabel);

			var batteryIconLabel = new Label
			{
				Padding = new Thickness(5, 0, 2, 0),
				FontFamily = "FontAwesome",
				FontSize = 20,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn(batteryIconLabel, 2);
			// The icon appears only when ShowBatteryIcon is true. Its glyph text and colour both
			// come from the item and are drawn in the FontAwesome font.
			batteryIconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowBatteryIcon", BindingMode.OneWay));
			batteryIconLabel.SetBinding(Label.TextProperty, new Binding("BatteryLevelIconText"));
			batteryIconLabel.SetBinding(Label.TextColorProperty, new Binding("BatteryLevelIconColor"));
			infoGrid.Children.Add(batteryIconLabel);

			infoStack.Children.Add(infoGrid);
			grid.Children.Add(infoStack);

			// A 1-unit white line spans all three columns and closes off each item.
			var separator = new BoxView
			{
				HeightRequest = 1,
				Margin = new Thickness(0, 4, 0, 0),
				Color = Colors.White,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(separator, 0);
			Grid.SetRow(separator, 6);
			Grid.SetColumnSpan(separator, 3);
			grid.Children.Add(separator);

			frame.Content = grid;
			return frame;
		});
	}
}
