/*
 * Builds a list header cell template whose bold black label shows the bound item's Label value,
 * and defines plain data classes for user locations, ID/name pairs and arm requests; the two name
 * models return Name from ToString.
 */
namespace SolbeTro;

public partial class App : Application
{
	public DataTemplate CreateHeaderCellTemplate()
	{
		return new DataTemplate(() =>
		{
			// The lambda runs for each cell, building a fresh label, grid and view; NormalFontSize
			// is read from Resources then, so a missing key throws.
			var label = new Label
			{
				TextColor = Colors.Black,
				VerticalOptions = LayoutOptions.Center,
				FontAttributes = FontAttributes.Bold,
				FontSize = (double)Resources["NormalFontSize"]
			};
			// Binds one-way to a Label property on the cell's binding context.
			label.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
			Grid.SetColumn(label, 0);

			var grid = new Grid
			{
				Margin = new Thickness(10, 18, 10, 6)
			};
			grid.Children.Add(label);

			var content = new ContentView
			{
				Padding = new Thickness(0),
				VerticalOptions = LayoutOptions.FillAndExpand,
				Content = grid
			};

			return new ViewCell { View = content };
		});
	}
}



public class AppUserLocations
{
	public int ID { get; set; }
	public bool Show { get; set; }
	public string Name { get; set; }
	public double Lat { get; set; }
	public double Lon { get; set; }

	public DateTime DT { get; set; }
	public double TimeDiff { get; set; }
}

public class BaseModel
{
	public int ID { get; set; }
	public string Name { get; set; }

	public override string ToString()
	{
		return Name;
	}
}

public class FloatModel
{
	/// <summary>
	/// ID is a double here, unlike BaseModel's int.
	/// </summary>
	public double ID { get; set; }
	public string Name { get; set; }

	public override string ToString()
	{
		return Name;
	}
}


public class ArmRequest
{
	public int AccountID { get; set; }
	public string SessionID { get; set; }
	public int DBID { get; set; }
	public bool Arm { get; set; }
}
