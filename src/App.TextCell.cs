/*
 * Builds, in code, a list cell that pairs a bound caption with an editable text box.
 * LoadDataTemplate wraps a three-column Grid in a ContentView inside a ViewCell; the caption reads
 * Label, while the entry edits Value and shows Placeholder from the bound item. Font size and
 * entry style come from the resources of root, so root must be set before the method runs.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SolbeTro
{
    public partial class App : Application
    {
        private sealed class TextTemplateLoader
        {
            /// <summary>
            /// Resource lookups go through this App; the double casts below throw if NormalFontSize
            /// holds a value of another type.
            /// </summary>
            public App root;

            public object[] parentValues;

            internal object LoadDataTemplate()
            {
                var view = new ViewCell();
                var contentView = new ContentView();
                contentView.SetValue(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new Thickness(0, 0, 0, 0));
                contentView.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
                var grid = new Grid();
                grid.SetValue(View.MarginProperty, new Thickness(10, 6, 10, 6));
                var columnDefinition = new ColumnDefinition();
                columnDefinition.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
                grid.ColumnDefinitions.Add(columnDefinition);
                var columnDefinition2 = new ColumnDefinition();
                // Column 0 sizes to the caption, this column takes no width, and the star column
                // gets the rest: with 280 left after the 10+10 margins and an 80-wide caption, the
                // entry gets about 200.
                columnDefinition2.SetValue(ColumnDefinition.WidthProperty, new GridLength(0));
                grid.ColumnDefinitions.Add(columnDefinition2);
                var columnDefinition3 = new ColumnDefinition();
                columnDefinition3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
                grid.ColumnDefinitions.Add(columnDefinition3);
                var label = new Label();
                label.SetValue(Grid.ColumnProperty, 0);
                label.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                label.SetValue(Label.FontSizeProperty, (double)root.Resources["NormalFontSize"]);
                label.SetValue(Label.TextColorProperty, Colors.Black);
                label.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                grid.Children.Add(label);
                var entry = new Entry();
                // Column 2 skips the zero-width column 1.
                entry.SetValue(Grid.ColumnProperty, 2);
                // TwoWay writes each edit back to Value on the bound item.
                entry.SetBinding(Entry.TextProperty, new Binding("Value", BindingMode.TwoWay));
                entry.SetValue(VisualElement.StyleProperty, root.Resources["MyEntryWhiteBackgroundStyle2"]);
                entry.SetValue(Entry.TextColorProperty, Colors.Black);
                entry.SetValue(Entry.FontSizeProperty, (double)root.Resources["NormalFontSize"]);
                entry.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                entry.SetBinding(Entry.PlaceholderProperty, new Binding("Placeholder", BindingMode.OneWay));
                grid.Children.Add(entry);
                contentView.SetValue(ContentView.ContentProperty, grid);
                view.View = contentView;
                return view;
            }
        }
    }
}
