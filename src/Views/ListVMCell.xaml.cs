/*
 * List cell whose content is defined in its XAML and loaded on construction.
 */
using Microsoft.Maui.Controls.Maps;
using Newtonsoft.Json;
using SolbeTro.Classes;
using SolbeTro.Models;

namespace SolbeTro.Views;

public partial class ListVMCell : ViewCell
{
	public ListVMCell()
	{
		InitializeComponent();
	}
}
