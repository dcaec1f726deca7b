/*
 * Saves storage text to a fixed file under the app data folder and builds the list-cell template
 * used for selection rows. SaveStorage creates the Storage folder when it is absent and replaces
 * the whole file; a failure goes to the error handler instead of the caller. The template builds a
 * three-column row for each cell: the item's own Label, the Label of its SelectedItem in grey, and
 * a grey arrow. Each value is read one way from the cell's binding context.
 */
namespace SolbeTro
{
    public partial class App : Application
    {
        /// <summary>
        /// Runs synchronously despite async, since nothing is awaited. Each call replaces the whole
        /// TSStorage.json under AppDataDirectory/Storage. A failed write is reported through
        /// Api.ErrorHandler.
        /// </summary>
        public static async void SaveStorage(string value)
        {
            try
            {
                // Without this folder WriteAllText would throw DirectoryNotFoundException, so the
                // first save on a new install depends on this check.
                var storageFolder = Path.Combine(FileSystem.AppDataDirectory, "Storage");
                if (!Directory.Exists(storageFolder))
                    Directory.CreateDirectory(storageFolder);
                File.WriteAllText(Path.Combine(storageFolder, "TSStorage.json"), value);
            }
            catch (Exception ex)
            {
                // With Api null the exception is dropped, and the caller still sees no error.
                Api?.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);
            }
        }

        public DataTemplate CreateSelectionCellTemplate()
        {
            return new DataTemplate(() =>
            {
                // Read each time a cell is built; the cast throws if the resource is missing or is
                // not a double.
                var normalFontSize = (double)Resources["NormalFontSize"];
                var grayText = Color.FromArgb("#8F8F8F");

                var nameLabel = new Label
                {
                    FontSize = normalFontSize,
                    TextColor = Colors.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                Grid.SetColumn(nameLabel, 0);

                var selectedLabel = new Label
                {
                    FontSize = normalFontSize,
                    Margin = new Thickness(10, 0, 10, 0),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = grayText
                };
                // While SelectedItem is null this label shows no text.
                selectedLabel.SetBinding(Label.TextProperty, new Binding("SelectedItem.Label", BindingMode.OneWay));
                Grid.SetColumn(selectedLabel, 1);

                var arrowLabel = new Label
                {
                    Text = ">",
                    FontSize = 25,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 2),
                    TextColor = grayText
                };
                Grid.SetColumn(arrowLabel, 2);

                // The star column takes the remaining width, so the name column is squeezed first
                // while the selected text and the arrow keep their Auto widths.
                var grid = new Grid
                {
                    Margin = new Thickness(10, 6),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                grid.Children.Add(nameLabel);
                grid.Children.Add(selectedLabel);
                grid.Children.Add(arrowLabel);

                return new ViewCell
                {
                    View = new ContentView
                    {
                        Padding = new Thickness(0),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Content = grid
                    }
                };
            });
        }
    }
}
