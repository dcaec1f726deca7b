/*
 * A resource dictionary whose entries come from its paired XAML markup.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace SolbeTro.Resources.Styles
{
    public partial class SelranoTheme : ResourceDictionary
    {
        public SelranoTheme()
        {
            // Loads the XAML-defined resources; skipping this call leaves the dictionary empty.
            InitializeComponent();
        }
    }
}
