using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SolbeTro
{
    public partial class App : global::Microsoft.Maui.Controls.Application
    {
        private sealed class TextTemplateLoader
        {
            /// <summary>
            /// Must be assigned before LoadDataTemplate runs, or the resource lookups throw.
            /// </summary>
            public App root;

            public object[] parentValues;

            /// <summary>
            /// Each call builds a new cell tree, so no controls are shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var view = new global::Microsoft.Maui.Controls.ViewCell();
                var contentView = new global::Microsoft.Maui.Controls.ContentView();
                // With zero padding, the grid margin alone sets the row's inset.
                contentView.SetValue(global::Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, new global::Microsoft.Maui.Thickness(0, 0, 0, 0));
                contentView.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand);
                var grid = new global::Microsoft.Maui.Controls.Grid();
                grid.SetValue(global::Microsoft.Maui.Controls.View.MarginProperty, new global::Microsoft.Maui.Thickness(10, 6, 10, 6));
                var columnDefinition = new global::Microsoft.Maui.Controls.ColumnDefinition();
                columnDefinition.SetValue(global::Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, global::Microsoft.Maui.GridLength.Auto);
                grid.ColumnDefinitions.Add(columnDefinition);
                var columnDefinition2 = new global::Microsoft.Maui.Controls.ColumnDefinition();
                // This zero-width column keeps column 1 empty, so the label (Auto) gets only its
                // text width and the entry in column 2 gets all the remaining width.
                columnDefinition2.SetValue(global::Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, new global::Microsoft.Maui.GridLength(0));
                grid.ColumnDefinitions.Add(columnDefinition2);
                var columnDefinition3 = new global::Microsoft.Maui.Controls.ColumnDefinition();
                columnDefinition3.SetValue(global::Microsoft.Maui.Controls.ColumnDefinition.WidthProperty, new global::Microsoft.Maui.GridLength(1, global::Microsoft.Maui.GridUnitType.Star));
                grid.ColumnDefinitions.Add(columnDefinition3);
                var label = new global::Microsoft.Maui.Controls.Label();
                label.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 0);
                label.SetBinding(global::Microsoft.Maui.Controls.Label.TextProperty, new global::Microsoft.Maui.Controls.Binding("Label", global::Microsoft.Maui.Controls.BindingMode.OneWay));
                // The hard cast throws if "NormalFontSize" is missing from root.Resources or is
                // not stored as a double.
                label.SetValue(global::Microsoft.Maui.Controls.Label.FontSizeProperty, (double)root.Resources["NormalFontSize"]);
                label.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Black);
                label.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                grid.Children.Add(label);
                var entry = new global::Microsoft.Maui.Controls.Entry();
                entry.SetValue(global::Microsoft.Maui.Controls.Grid.ColumnProperty, 2);
                // TwoWay writes the user's edits back to Value on the cell's binding context.
                entry.SetBinding(global::Microsoft.Maui.Controls.Entry.TextProperty, new global::Microsoft.Maui.Controls.Binding("Value", global::Microsoft.Maui.Controls.BindingMode.TwoWay));
                entry.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, root.Resources["MyEntryWhiteBackgroundStyle2"]);
                // These directly set values take precedence over any TextColor or FontSize setters
                // in the style applied above.
                entry.SetValue(global::Microsoft.Maui.Controls.Entry.TextColorProperty, global::Microsoft.Maui.Graphics.Colors.Black);
                entry.SetValue(global::Microsoft.Maui.Controls.Entry.FontSizeProperty, (double)root.Resources["NormalFontSize"]);
                entry.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
                entry.SetBinding(global::Microsoft.Maui.Controls.Entry.PlaceholderProperty, new global::Microsoft.Maui.Controls.Binding("Placeholder", global::Microsoft.Maui.Controls.BindingMode.OneWay));
                grid.Children.Add(entry);
                contentView.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, grid);
                view.View = contentView;
                return view;
            }
        }
    }
}
