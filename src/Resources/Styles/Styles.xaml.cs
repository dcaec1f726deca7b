/*
 * Code-behind for a MAUI resource dictionary filled from its paired XAML markup.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SolbeTro.Resources.Styles
{
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            // Loads the markup's entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
