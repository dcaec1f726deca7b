/*
 * Builds the fence editing page in code and handles its events. The page grid has a 50-unit title
 * row, the map web view in the star row, and a 270-unit bottom panel where the fence list and the
 * hidden edit form share one cell. An Add Device frame covers all rows and columns on top of
 * everything. Each time the page appears, it reloads the fences and the account's devices and
 * restarts `_applicableDevices` empty. The device handlers and Save depend on that state. Save
 * builds a `Fence` from the form and any drawn shape, creates or updates it, reloads the list and
 * closes the modal page.
 */
namespace SolbeTro;

using CommunityToolkit.Maui.Converters;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls.Maps;

public partial class EditFencesPage : ContentPage
{
     // Named elements of the page layout.
     private Grid MapGrid;
     /// <summary>
     /// A Label showing an icon-font glyph, made tappable by a gesture recognizer so it works as
     /// the back button.
     /// </summary>
     private Label imgBack;
     private Label lblTitle;
     private Image imgNew;
     private Microsoft.Maui.Controls.WebView webMap;
     /// <summary>
     /// Sits in the panel's 30-unit top row, and the page moves it down with `TranslationY` each
     /// time it appears.
     /// </summary>
     private BoxView boxDrag;
     private CollectionView lvwFences;
     /// <summary>
     /// Shares row 1 of the panel with `lvwFences` but is added after it, so when visible it draws
     /// over the list.
     /// </summary>
     private Grid grdFence;
     private Label lblName;
     private Entry txtName;
     private Label lblDescription;
     private Entry txtDescription;
     private Label lblEnterAlert;
     private Switch chkEnter;
     private Label lblExitAlert;
     private Switch chkExit;
     private Label lblAppliesDevices;
     /// <summary>
     /// Lists the names of `_applicableDevices`, and is reset from that collection after every add
     /// or remove.
     /// </summary>
     private Picker cmbDevices;
     private Label imgRemoveDevice;
     /// <summary>
     /// Spans every form column in the last row and starts hidden.
     /// </summary>
     private Grid FenceShape;
     /// <summary>
     /// Off corresponds to the "Polygon" label on its left, on to the "Circle" label on its right.
     /// </summary>
     private Switch chkCircle;
     /// <summary>
     /// Added to `MapGrid` last and spanning all three rows and columns, so it overlays the whole
     /// page when shown.
     /// </summary>
     private Frame frmAddDevice;
     private CollectionView lvwAddDevice;
     //===================================================================================================================
     public EditFencesPage()
     {
          // Initialize the UI components.
          InitializeComponent();
     }
     //===================================================================================================================
     private void InitializeComponent()
     {
          // Colours taken from the application resources.
          Color accent_colour = (Color)Application.Current.Resources["AccentColour"];
          Color white_background_colour = (Color)Application.Current.Resources["WhiteBackgroundColour"];
          Color dark_text_colour = (Color)Application.Current.Resources["DarkTextColour"];

          // The page grid holding the title bar, the map and the sliding fence panel.
          MapGrid = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               Padding = new Thickness(0, 0, 0, 0),
               Margin = new Thickness(0, 0, 0, 0),
               RowSpacing = 0,
               BackgroundColor = accent_colour,
               ColumnDefinitions =
               {
                    new ColumnDefinition(new GridLength(50)),
                    new ColumnDefinition(new GridLength(2, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(50))
               },
               RowDefinitions =
               {
                    new RowDefinition(new GridLength(50)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(270))
               }
          };

          // Back arrow.
          imgBack = new Label
          {
               Text = "\uF060",
               FontFamily = "FontAwesome",
               FontSize = 24,
               HorizontalOptions = LayoutOptions.Center,
               VerticalOptions = LayoutOptions.Center
          };
          TapGestureRecognizer back_tap = new TapGestureRecognizer();
          back_tap.Tapped += Back_Tapped;
          imgBack.GestureRecognizers.Add(back_tap);
          MapGrid.Add(imgBack, 0, 0);

          // Page title.
          lblTitle = new Label
          {
               FontSize = 18,
               Text = "Fences",
               VerticalOptions = LayoutOptions.Center,
               HorizontalOptions = LayoutOptions.Start,
               VerticalTextAlignment = TextAlignment.Center,
               HeightRequest = 50,
               TextColor = Colors.White,
               FontAttributes = FontAttributes.Bold
          };
          MapGrid.Add(lblTitle, 1, 0);

          // New fence image.
          imgNew = new Image
          {
               Source = ImageSource.FromFile("plus.png"),
               VerticalOptions = LayoutOptions.Center,
               HeightRequest = 30,
               Margin = new Thickness(0, 0, 10, 0)
          };
          MapGrid.Add(imgNew, 2, 0);

          // The map.
          webMap = new Microsoft.Maui.Controls.WebView
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill
          };
          MapGrid.Add(webMap, 0, 1);
          Grid.SetColumnSpan(webMap, 3);

          // The panel below the map that can be dragged up and down.
          Grid panel = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               BackgroundColor = white_background_colour,
               RowDefinitions =
               {
                    new RowDefinition(new GridLength(30)),
                    new RowDefinition(GridLength.Star)
               }
          };
          PanGestureRecognizer panel_pan = new PanGestureRecognizer();
          panel_pan.PanUpdated += LPan_PanUpdated;
          panel.GestureRecognizers.Add(panel_pan);

          // The drag bar.
          boxDrag = new BoxView
          {
               HeightRequest = 3,
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Start,
               Margin = new Thickness(25, 10, 25, 0),
               BackgroundColor = Colors.DarkGray
          };
          panel.Add(boxDrag, 0, 0);

          // The list of fences.
          lvwFences = new CollectionView
          {
               SelectionMode = SelectionMode.Single,
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               ItemTemplate = new DataTemplate(LoadFenceItemTemplate)
          };
          panel.Add(lvwFences, 0, 1);

          // The fence editing form, hidden until a fence is edited.
          grdFence = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               Padding = new Thickness(3, 3, 3, 3),
               IsVisible = false,
               RowDefinitions =
               {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(50))
               }
          };

          ScrollView scroll = new ScrollView
          {
               BackgroundColor = white_background_colour
          };

          Grid form = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               BackgroundColor = Colors.White,
               ColumnDefinitions =
               {
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(new GridLength(100)),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
               },
               RowDefinitions =
               {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(GridLength.Auto)
               }
          };

          // Name.
          lblName = new Label
          {
               FontSize = 12,
               TextColor = Colors.Black,
               Text = "Name",
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center
          };
          form.Add(lblName, 0, 0);
          Grid.SetColumnSpan(lblName, 1);

          txtName = new Entry
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Center,
               HeightRequest = 40,
               TextColor = dark_text_colour
          };
          form.Add(txtName, 1, 0);
          Grid.SetColumnSpan(txtName, 3);

          // Description.
          lblDescription = new Label
          {
               FontSize = 12,
               TextColor = Colors.Black,
               Text = "Description",
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center
          };
          form.Add(lblDescription, 0, 1);
          Grid.SetColumnSpan(lblDescription, 2);

          txtDescription = new Entry
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Center,
               HeightRequest = 40,
               TextColor = dark_text_colour
          };
          form.Add(txtDescription, 1, 1);
          Grid.SetColumnSpan(txtDescription, 3);

          // Alerts.
          lblEnterAlert = new Label
          {
               FontSize = 12,
               TextColor = Colors.Black,
               Text = "Alert on Enter",
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center,
               Margin = new Thickness(0, 0, 5, 0)
          };
          form.Add(lblEnterAlert, 0, 2);
          Grid.SetColumnSpan(lblEnterAlert, 1);

          chkEnter = new Switch
          {
               HorizontalOptions = LayoutOptions.Start
          };
          form.Add(chkEnter, 1, 2);

          lblExitAlert = new Label
          {
               FontSize = 12,
               TextColor = Colors.Black,
               Text = "Alert on Exit",
               HorizontalOptions = LayoutOptions.End,
               VerticalOptions = LayoutOptions.Center,
               Margin = new Thickness(0, 0, 5, 0)
          };
          form.Add(lblExitAlert, 2, 2);

          chkExit = new Switch
          {
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center
          };
          form.Add(chkExit, 3, 2);

          // Applicable devices.
          lblAppliesDevices = new Label
          {
               FontSize = 12,
               Text = "Applies to Devices",
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center,
               TextColor = dark_text_colour
          };
          form.Add(lblAppliesDevices, 0, 3);
          Grid.SetColumnSpan(lblAppliesDevices, 2);

          cmbDevices = new Picker
          {
               WidthRequest = 100,
               TextColor = dark_text_colour,
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Center,
               HeightRequest = 40,
               Margin = new Thickness(0, 0, 40, 0)
          };
          form.Add(cmbDevices, 1, 3);
          Grid.SetColumnSpan(cmbDevices, 2);

          imgRemoveDevice = new Label
          {
               Text = "\uF1F8",
               TextColor = dark_text_colour,
               FontFamily = "FontAwesome",
               FontSize = 24,
               HorizontalOptions = LayoutOptions.Center,
               VerticalOptions = LayoutOptions.Center
          };
          form.Add(imgRemoveDevice, 2, 3);

          Button new_device = new Button
          {
               HorizontalOptions = LayoutOptions.StartAndExpand,
               VerticalOptions = LayoutOptions.Center,
               WidthRequest = 100,
               Text = "Add Device",
               HeightRequest = 40,
               FontSize = 12
          };
          new_device.Clicked += NewDevice_Clicked;
          form.Add(new_device, 3, 3);

          // Fence shape selection, hidden until needed.
          FenceShape = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Center,
               IsVisible = false,
               ColumnDefinitions =
               {
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star))
               }
          };

          Label polygon_label = new Label
          {
               HorizontalOptions = LayoutOptions.End,
               VerticalOptions = LayoutOptions.Center,
               Text = "Polygon",
               FontSize = 14,
               TextColor = Colors.Black,
               Margin = new Thickness(0, 0, 10, 0)
          };
          FenceShape.Add(polygon_label, 0, 0);

          chkCircle = new Switch
          {
               HorizontalOptions = LayoutOptions.Center,
               VerticalOptions = LayoutOptions.Center
          };
          chkCircle.Toggled += ChkCircle_Toggled;
          FenceShape.Add(chkCircle, 1, 0);

          Label circle_label = new Label
          {
               HorizontalOptions = LayoutOptions.Start,
               VerticalOptions = LayoutOptions.Center,
               Text = "Circle",
               FontSize = 14,
               TextColor = Colors.Black,
               Margin = new Thickness(10, 0, 0, 0)
          };
          FenceShape.Add(circle_label, 2, 0);

          form.Add(FenceShape, 0, 4);
          Grid.SetColumnSpan(FenceShape, 5);

          scroll.Content = form;
          grdFence.Add(scroll, 0, 0);

          // Save and Cancel buttons.
          Grid buttons = new Grid
          {
               BackgroundColor = white_background_colour,
               Padding = new Thickness(5, 0, 5, 5),
               RowDefinitions =
               {
                    new RowDefinition(GridLength.Star)
               },
               ColumnDefinitions =
               {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
               }
          };

          Button save = new Button
          {
               Text = "Save",
               HorizontalOptions = LayoutOptions.Fill,
               HeightRequest = 35,
               Margin = new Thickness(0, 0, 0, 0)
          };
          save.Clicked += Save_Clicked;
          buttons.Add(save, 0, 0);

          Button cancel = new Button
          {
               Text = "Cancel",
               HorizontalOptions = LayoutOptions.Fill,
               HeightRequest = 35,
               Margin = new Thickness(0, 0, 0, 0)
          };
          cancel.Clicked += Cancel_Clicked;
          buttons.Add(cancel, 1, 0);

          grdFence.Add(buttons, 0, 1);
          panel.Add(grdFence, 0, 1);

          MapGrid.Add(panel, 0, 2);
          Grid.SetColumnSpan(panel, 3);

          // The Add Device form, hidden until a device is to be added.
          frmAddDevice = new Frame
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               BackgroundColor = white_background_colour,
               Margin = new Thickness(50, 200, 50, 200),
               CornerRadius = 10,
               BorderColor = Color.FromArgb("#180079"),
               IsVisible = false,
               Padding = new Thickness(10)
          };

          Grid add_device = new Grid
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               RowDefinitions =
               {
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(40))
               },
               ColumnDefinitions =
               {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
               }
          };

          lvwAddDevice = new CollectionView
          {
               SelectionMode = SelectionMode.Single,
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               ItemTemplate = new DataTemplate(LoadDeviceItemTemplate)
          };
          add_device.Add(lvwAddDevice, 0, 0);
          Grid.SetColumnSpan(lvwAddDevice, 2);

          Button add = new Button
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               Text = "Add Device",
               HeightRequest = 40
          };
          add.Clicked += AddDevice_Clicked;
          add_device.Add(add, 0, 1);

          Button cancel_device = new Button
          {
               HorizontalOptions = LayoutOptions.Fill,
               VerticalOptions = LayoutOptions.Fill,
               Text = "Cancel",
               HeightRequest = 40
          };
          cancel_device.Clicked += CancelDevice_Clicked;
          add_device.Add(cancel_device, 1, 1);

          frmAddDevice.Content = add_device;
          MapGrid.Add(frmAddDevice, 0, 0);
          Grid.SetColumnSpan(frmAddDevice, 3);
          Grid.SetRowSpan(frmAddDevice, 3);

          // Show the page.
          Content = MapGrid;
          Appearing += ContentPage_Appearing;
     }
     //===================================================================================================================
     private void ContentPage_Appearing(object sender, EventArgs e)
     {
          // Make it look cool.
          this.BackgroundColor = (Color)Application.Current.Resources["AccentColour"];
          // Sets the edit form's background and replaces its construction-time padding of 3 on
          // every side with one that has no top gap.
          grdFence.BackgroundColor = (Color)Application.Current.Resources["WhiteBackgroundColour"];
          grdFence.Padding = new Thickness(5, 0, 5, 5);

          // Populate the fences list view.
          LoadFences();

          // Populate the combobox with the account's device names.
          _devices = new List<string>();
          // The array is copied once and feeds both the name list and `_allDevices`, so both hold
          // the same devices in the same order.
          CMDevice[] devices = App.Api.Devices.ToArray();
          foreach (CMDevice device in devices)
               _devices.Add(device.Name);

          // Create the models for the Add Device page.
          _allDevices = new ObservableCollection<CMDevice>(devices);
          // The Add Device list shows plain name strings, and `AddDevice_Clicked` matches the
          // selected string back to a `CMDevice` by name.
          lvwAddDevice.ItemsSource = _devices;
          // Re-created empty on every appearance, so devices chosen on an earlier visit are not
          // kept.
          _applicableDevices = new ObservableCollection<CMDevice>();

          // Position the drag bar at the bottom of the screen.
          boxDrag.TranslationY = webMap.Height - 30;
     }
     //===================================================================================================================
     void LoadFences()
     {
          // Load the fences (and track how many and what devices) into the displayable list.
          this.Items.Clear();
          // A null fence list from the API counts as empty, which leaves `Items` cleared.
          List<Fence> fences = App.Api.Fences ?? new List<Fence>();
          foreach (Fence fence in fences)
               this.Items.Add(fence);
     }
     //===================================================================================================================
     private void Back_Tapped(object sender, TappedEventArgs e)
     {
          // Return to the full screen map when the back button is tapped.
          Application.Current.MainPage.Navigation.PopModalAsync();
     }
     //===================================================================================================================
     private async void NewDevice_Clicked(object sender, EventArgs e)
     {
          // Show the Add Device Form.
          frmAddDevice.IsVisible = true;
     }
     //===================================================================================================================
     private void AddDevice_Clicked(object? sender, EventArgs e)
     {
          // Get the database for the selected device.
          CMDevice? device = _allDevices.Where(d => d.Name == lvwAddDevice.SelectedItem?.ToString()).FirstOrDefault();
          // FirstOrDefault yields null when nothing is selected or no device has the selected
          // name, and then nothing is added.
          if (device != null)
               _applicableDevices.Add(device);

          // Update the displayed list of applicable device names.
          cmbDevices.ItemsSource = _applicableDevices.Select(d => d.Name).ToList();

          // Hide the Add Device Form.
          frmAddDevice.IsVisible = false;
     }
     //===================================================================================================================
     private void CancelDevice_Clicked(object? sender, EventArgs e)
     {
          // Hide the Add Device Form.
          frmAddDevice.IsVisible = false;
     }
     //===================================================================================================================
     private void RemoveDevice_Clicked(object? sender, EventArgs e)
     {
          // Find the device in the list whose name matches the picker selected device name and remove it from that list.
          CMDevice? device = _applicableDevices.Where(d => d.Name == cmbDevices.SelectedItem?.ToString()).FirstOrDefault();
          // The device is matched by name, so if two devices share a name, only the first one is
          // removed. With no picker selection nothing is removed.
          _applicableDevices.Remove(device!);

          // Update the displayed list of applicable device names.
          cmbDevices.ItemsSource = _applicableDevices.Select(d => d.Name).ToList();
     }
     //===================================================================================================================
     private void ChkCircle_Toggled(object? sender, ToggledEventArgs e)
     {
          // Remove any existing manual fence lines.
          while (_polylines.Count > 0)
          {
               // Each element is taken off the map before it leaves the list, always at index 0,
               // so the loop ends when the list is empty.
               FenceMap.MapElements.Remove(_polylines[0]);
               _polylines.RemoveAt(0);
          }

          // If the user has tapped and there is a start location set, switch
          // to circle mode by drawing a circle.
          if (_is_new && _center_location != null)
               FenceShape.WidthRequest = 20;
          // Runs whether or not the circle condition above held.
          SwitchShape();
     }
     //===================================================================================================================
     private async void Save_Clicked(object? sender, EventArgs e)
     {
          // Make sure that the fence has at least a name.
          if (string.IsNullOrEmpty(txtName.Text))
          {
               // Alert the user that the name is blank.
               await DisplayAlert("Alert", "Name is required!", "Ok");
               // Returning here leaves the form open with the user's entries intact.
               return;
          }

          // The shape drawn on the web map, if any; without one the fence keeps its own.
          Fence? shape = await GetActiveFence();
          // Counts as a drawn fence only when a shape exists and has at least one point. A shape
          // with an empty path falls back to the stored fence.
          _has_fence = shape != null && shape.Path.Count > 0;

          // Create the fence object to be sent to the server.
          Fence fence = new Fence();

          fence.Name = txtName.Text;
          fence.Description = txtDescription.Text;
          // The server stores each alert flag as an integer, 1 for on and 0 for off.
          fence.AlertEnter = (bool)chkEnter.IsToggled ? 1 : 0;
          fence.AlertExit = (bool)chkExit.IsToggled ? 1 : 0;
          // Fallback order is drawn shape, then the fence being edited, then the new fence, then
          // an empty list. For example, with no drawing and a null `mEditFence`, the path comes
          // from `mNewFence`.
          fence.Path = _has_fence ? shape!.Path : ((mEditFence ?? mNewFence)?.Path ?? new List<Location>());
          // A drawn marker stays a "Marker"; for another drawn shape, the switch chooses "Circle" over "Polygon".
          fence.Shape = (FenceShape == null || _has_fence == false) ? ((mEditFence ?? mNewFence)?.Shape ?? "") :
          shape!.Shape == "Marker" ? "Marker" : (chkCircle.IsToggled ? "Circle" : "Polygon");
          // Uses the same fallback chain as the path, ending at 0 when no fence exists.
          fence.Radius = _has_fence ? shape!.Radius : ((mEditFence ?? mNewFence)?.Radius ?? 0);
          fence.RadiusMetres = _has_fence ? shape!.RadiusMetres : ((mEditFence ?? mNewFence)?.RadiusMetres ?? 0);
          // The server receives device database ids, not names.
          fence.Devices = _applicableDevices.Select(d => d.dbID).ToList();

          // Get the fence ID.
          if (this.lvwFences.SelectedItem == null || this._is_new == true)
               fence.DBID = 0;
          else
          {
               // The Id of the selected fence links the update to its existing applications.
               Fence selectedFence = (Fence)lvwFences.SelectedItem;
               // A DBID of 0 is sent for a new fence or when nothing is selected. Otherwise the
               // selected fence's id identifies the fence to update.
               fence.DBID = selectedFence.DBID;
          }

          // Add the fence, or update it with the devices it now applies to.
          bool saved;
          // `_is_new` alone picks create or update, even if a list item is selected.
          if (this._is_new == true)
               saved = await App.Api.CreateFenceApplications(fence);
          else
               saved = await App.Api.UpdateFenceApplications(fence);
          // On failure the method returns before reloading, so the page stays open and the user
          // can try again.
          if (!saved)
          {
               await DisplayAlert("", "Unable to save the fence at the moment", "OK");
               return;
          }

          // Reload the list, then go back to the full-screen map.
          await App.Api.GetFences();
          // `GetFences` must finish first, because `LoadFences` copies `App.Api.Fences` into
          // `Items`.
          LoadFences();
          await Application.Current.MainPage.Navigation.PopModalAsync();
     }
     //===================================================================================================================
     private void Cancel_Clicked(object? sender, EventArgs e)
     {
          // Discard all changes to the fences and go back to the full-screen map.
          CancelEdit();
          // The pop is not awaited, so this handler returns before the page has closed.
          Application.Current.MainPage.Navigation.PopModalAsync();
     }
     //===================================================================================================================
}
