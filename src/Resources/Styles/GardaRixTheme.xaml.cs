/*
 * Resource dictionary whose entries come from its paired XAML markup.
 */
using Microsoft.Maui.Controls;

namespace SolbeTro.Resources.Styles;

public partial class GardaRixTheme : ResourceDictionary
{
    public GardaRixTheme()
    {
        // Loads the XAML-declared resources; without it none are added.
        InitializeComponent();
    }
}
