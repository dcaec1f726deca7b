/*
 * Shows a list of setting options, titles it and preselects the current value according to the
 * mode passed in, then reports the user's picks to subscribers. The constructor stores the mode
 * before LoadPage runs, because LoadPage switches on it. Selection changes raise SettingChanged
 * with that same mode and the chosen item, and appearing raises PopupLoaded. Back pops the top
 * modal page from the main page's navigation.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SolbeTro
{
    /// <summary>
    /// Inherits From <see cref="ContentPage"/>
    /// 
    /// This is the Settings List Page
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsList : ContentPage
    {
        /// <summary>
        /// Raised with the stored mode and the selected item whenever the selection is a BaseModel.
        /// </summary>
        public event SettingChangedHandler SettingChanged;

        public event EventHandler PopupLoaded;

        /// <summary>
        /// Holds a SettingType value cast to int.
        /// </summary>
        private int mMode;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="Settings"></param>
        public SettingsList(int Mode, List<BaseModel> Settings)
        {
            InitializeComponent();

            // Must be set before LoadPage, which chooses the title and preselection from it.
            mMode = Mode;

            LoadPage(Settings);
        }

        /// <summary>
        /// Loads the appropriate value in the listview
        /// </summary>
        /// <param name="Settings"></param>
        private void LoadPage(List<BaseModel> Settings)
        {
            lvwSettings.ItemsSource = Settings;

            switch(mMode)
            {
                case (int)SettingType.UnitType:
                    lblTitle.Text = "Unit Speed";

                    if(App.Api.CurrentLogin.DistanceUnits != null)
                    {
                        // Matches on ID against the stored setting cast to int; if no item
                        // matches, Find returns null and nothing is selected. No one can have
                        // subscribed yet during construction, so this preselection sends no
                        // SettingChanged.
                        lvwSettings.SelectedItem = Settings.Find(x => x.ID == (int)App.Api.CurrentLogin.DistanceUnits.Value);
                    }

                    break;
                case (int)SettingType.DateFormat:
                    lblTitle.Text = "Date Format";

                    if (App.Api.CurrentLogin.DateFormat != null)
                    {
                        lvwSettings.SelectedItem = Settings.Find(x => x.ID == (int)App.Api.CurrentLogin.DateFormat.Value);
                    }
                    break;
                // Any mode other than UnitType or DateFormat shows the language list.
                default:
                    lblTitle.Text = "Language";

                    if(App.Api.CurrentLogin.Lang != null)
                    {
                        lvwSettings.SelectedItem = Settings.Find(x => x.ID == (int)App.Api.CurrentLogin.Lang.Value); 
                    }
                    break;
            }              
        }

        /// <summary>
        /// Event Handler that takes the user back to the previous page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Back_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void lvwSettings_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Skips a cleared selection, since null is not a BaseModel.
            if(lvwSettings.SelectedItem is BaseModel && SettingChanged != null)
            {
                SettingChanged.Invoke(mMode, (BaseModel)lvwSettings.SelectedItem);
            }
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            if (PopupLoaded != null)
            {
                // Sends null as the event arguments.
                PopupLoaded(this, null);
            }
        }

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
        }
    }
}
