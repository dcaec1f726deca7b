/*
 * Builds a MAUI resource dictionary whose entries come from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace SolbeTro.Resources.Styles
{
    public partial class TI247LiteTheme : ResourceDictionary
    {
        public TI247LiteTheme()
        {
            // Loads the XAML-defined resources; without this call they are never added.
            InitializeComponent();
        }
    }
}
