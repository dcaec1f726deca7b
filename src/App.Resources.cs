/*
 * Fills the app's resource dictionary with colours, sizes, styles and templates.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace SolbeTro
{
    public partial class App : Application
    {
        /// <summary>
        /// Colours are added first because later styles read them back by key.
        /// </summary>
        private void InitializeComponent()
        {
            this.Resources.Add("SystemColorControlAccentBrush", new Color(0.16862745583057404f, 0.24313725531101227f, 0.30980393290519714f, 1f));
            this.Resources.Add("AccentColour", new Color(0.16862745583057404f, 0.24313725531101227f, 0.30980393290519714f, 1f));
            this.Resources.Add("WhiteTextColour", new Color(1f, 1f, 1f, 1f));
            this.Resources.Add("DarkTextColour", new Color(0.015686275437474251f, 0.02352941222488880f, 0.03137255087494850f, 1f));
            this.Resources.Add("LowBatteryColour", new Color(0.8156862854957581f, 0.13333334028720856f, 0.2313725501298904f, 1f));
            this.Resources.Add("WhiteBackgroundColour", new Color(1f, 1f, 1f, 1f));
            this.Resources.Add("BlackBackgroundColour", new Color(0.015686275437474251f, 0.023529412224888802f, 0.03137255087494850f, 1f));
            this.Resources.Add("LightBorderColour", new Color(0.86666667461395264f, 0.86666667461395264f, 0.86666667461395264f, 1f));
            this.Resources.Add("PlaceholderColour", new Color(0.5882353186607361f, 0.5882353186607361f, 0.5882353186607361f, 1f));
            this.Resources.Add("PlaceholderColour2", new Color(0.5882353186607361f, 0.5882353186607361f, 0.5882353186607361f, 1f));
            this.Resources.Add("NormalFontSize", 15d);
            this.Resources.Add("ButtonFontSize", 15d);

            Style navigationPageStyle = new Style(typeof(NavigationPage));
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarBackgroundColorProperty, Value = this.Resources["AccentColour"] });
            navigationPageStyle.Setters.Add(new Setter { Property = NavigationPage.BarTextColorProperty, Value = this.Resources["WhiteTextColour"] });
            this.Resources.Add(navigationPageStyle);

            Style logoImageStyle = new Style(typeof(Image));
            logoImageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            logoImageStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start });
            logoImageStyle.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("logo.png") });
            logoImageStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.7 });
            this.Resources.Add("logoImage", logoImageStyle);

            Style buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("ButtColor") });
            buttonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 50d });
            buttonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("ButtTextColor") });
            this.Resources.Add(buttonStyle);

            DataTemplate choiceTemplate = CreateSelectionCellTemplate();
            this.Resources.Add("choiceTemplate", choiceTemplate);

            DataTemplate textTemplate = new DataTemplate();
            TextTemplateLoader textLoader = new TextTemplateLoader();
            textLoader.parentValues = new object[] { textTemplate, this };
            textLoader.root = this;
            textTemplate.LoadTemplate = textLoader.LoadDataTemplate;
            this.Resources.Add("textTemplate", textTemplate);

            DataTemplate switchTemplate = CreateSwitchCellTemplate();
            this.Resources.Add("switchTemplate", switchTemplate);

            DataTemplate headingTemplate = CreateHeaderCellTemplate();
            this.Resources.Add("headingTemplate", headingTemplate);
        }
    }
}
