using Microsoft.Maui.Controls;

namespace SolbeTro.Resources.Styles;

public partial class TrackServerTheme : ResourceDictionary
{
    public TrackServerTheme()
    {
        // Loads the XAML colours and brushes into this dictionary; without it the dictionary stays
        // empty.
        InitializeComponent();
    }
}
