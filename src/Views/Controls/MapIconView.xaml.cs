/*
 * Square image control sized from its own width request. Each Width change sets the inner image to
 * 80 percent of WidthRequest, so 100 gives 80 by 80; with no request set it becomes 140.
 */
namespace SolbeTro.Views.Controls;

public partial class MapIconView : ContentView
{
    public MapIconView()
    {
        InitializeComponent();
    }

    private double width = 80;
    private double height = 80;

    public string source;

    public double ImgWidth
    {
        get { return width; }
        set { width = value; }
    }

    public double ImgHeight
    {
        get { return height; }
        set { height = value; }
    }

    public new string Source
    {
        get { return source; }
        set
        {
            source = value;
            // Each set passes the string to SourceImg, which loads it as an image source.
            SourceImg.Source = source;
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == WidthProperty.PropertyName)
        {
            if (WidthRequest > 0)
                width = WidthRequest * 0.8;
            else width = 140;
            SourceImg.WidthRequest = width;
            SourceImg.HeightRequest = width;
        }
    }
}
