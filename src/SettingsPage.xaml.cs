/*
 * Runs a modal settings screen: on construction it fills button labels from the current login's
 * text, fills the map-icon zoom picker, and shows the fence button only to accounts allowed to
 * edit fences. Picking a zoom stores the percentage in the cache, saves storage and sets the
 * app-wide icon scale. Buttons open account, password, push and fence pages as modals on the main
 * page's navigation stack, clear the icon cache, or close this page and raise a logout event.
 * Errors in loading, saving and the fence and cache actions go to the API error handler instead of
 * propagating.
 */
using System;
using System.Collections.Generic;

namespace SolbeTro;

public partial class SettingsPage : ContentPage
{
    /// <summary>
    /// Set just before the account or password popup is pushed, and cleared when that popup raises
    /// PopupLoaded or when this page appears or disappears.
    /// </summary>
    private bool mUpStack;
    public event EventHandler LoggedOut;
    /// <summary>
    /// Starts true so that picker selection changes before LoadSettings finishes never save a zoom;
    /// if LoadSettings throws, it stays true and zoom changes are not saved for this page's
    /// lifetime.
    /// </summary>
    private bool mLoading = true;

    public SettingsPage()
    {
        InitializeComponent();
        LoadPage();
    }

    private void LoadPage()
    {
        TapGestureRecognizer clickBack = new TapGestureRecognizer();
        try
        {
            // Labels come from the logged-in account, so this needs a current login.
            AccountObj lAccount = App.Api.CurrentLogin;
            lblSettings.Text = lAccount.SettingsText;
            btnAccount.Text = lAccount.AccountSettingsText;
            btnPassword.Text = lAccount.ChangePassword;
            btnPush.Text = lAccount.PushSettingsText;
            btnLogout.Text = lAccount.LogoutText;

            LoadSettings();
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while loading settings", LogItemTypeEnum.General);
        }
    }

    /// <summary>
    /// Only a BaseModel selection is saved, and storage is written before the app scale changes.
    /// For example, picking the 150% entry stores 150 and sets the scale to 1.5.
    /// </summary>
    private async void SaveMapZoom()
    {
        try
        {
            if (cmbMapIcon.SelectedItem is BaseModel)
            {
                App.Api.Cache.MapIconZoom = ((BaseModel)cmbMapIcon.SelectedItem).ID;
                await App.Api.Storage.SaveToStorage();
                App.Instance.MapIconZoom = App.Api.Cache.MapIconZoom * .01;
            }
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while saving zoom", LogItemTypeEnum.General);
        }
    }

    /// <summary>
    /// Holds no awaits, so it runs to completion inside the constructor.
    /// </summary>
    private async void LoadSettings()
    {
        try
        {
            // Each entry's ID is the percentage that SaveMapZoom stores, and Name is its label.
            var lMapZooms = new List<BaseModel>();
            lMapZooms.Add(new BaseModel { ID = 50, Name = "50%" });
            lMapZooms.Add(new BaseModel { ID = 75, Name = "75%" });
            lMapZooms.Add(new BaseModel { ID = 100, Name = "100%" });
            lMapZooms.Add(new BaseModel { ID = 150, Name = "150%" });
            lMapZooms.Add(new BaseModel { ID = 200, Name = "200%" });
            lMapZooms.Add(new BaseModel { ID = 250, Name = "250%" });
            lMapZooms.Add(new BaseModel { ID = 300, Name = "300%" });
            lMapZooms.Add(new BaseModel { ID = 350, Name = "350%" });
            lMapZooms.Add(new BaseModel { ID = 400, Name = "400%" });
            lMapZooms.Add(new BaseModel { ID = 450, Name = "450%" });
            lMapZooms.Add(new BaseModel { ID = 500, Name = "500%" });

            cmbMapIcon.ItemsSource = lMapZooms;
            btnFences.IsVisible = App.Api.CurrentLogin.CanEditFences;

            // Cleared only after the picker is filled, so later selections are user changes that
            // get saved.
            mLoading = false;
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " while loading zoom", LogItemTypeEnum.General);
        }
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        Application.Current.MainPage.Navigation.PopModalAsync();
    }

    private void Settings_Clicked(object sender, EventArgs e)
    {
        AccountSettings lSettings = new AccountSettings();
        lSettings.PopupLoaded += PopupLoaded;
        mUpStack = true;
        Application.Current.MainPage.Navigation.PushModalAsync(lSettings);
    }

    private void Password_Clicked(object sender, EventArgs e)
    {
        ChangePassword lPassword = new ChangePassword();
        lPassword.PopupLoaded += PopupLoaded;
        mUpStack = true;
        Application.Current.MainPage.Navigation.PushModalAsync(lPassword);
    }

    /// <summary>
    /// Handler attached to both the account and password popups.
    /// </summary>
    private void PopupLoaded(object sender, EventArgs e)
    {
        mUpStack = false;
    }

    private async void Push_Clicked(object sender, EventArgs e)
    {
        // The push page opens only if fetching settings succeeds; the fetched settings are cached
        // and saved first.
        if (await App.Api.GetPushSettings())
        {
            App.Api.Cache.Push = App.Api.PushSettings;
            await App.Api.Storage.SaveToStorage();

            PushSettingsPage lSettings = new PushSettingsPage();
            await Application.Current.MainPage.Navigation.PushModalAsync(lSettings);
        }
    }

    private void Logout_Clicked(object sender, EventArgs e)
    {
        // The pop is not awaited, so subscribers run while this page is still closing; they get
        // null sender and arguments.
        Application.Current.MainPage.Navigation.PopModalAsync();
        if (LoggedOut != null)
        {
            LoggedOut(null, null);
        }
    }

    private void cmbMapIcon_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!mLoading)
            SaveMapZoom();
    }

    private void ContentPage_Disappearing(object sender, EventArgs e)
    {
        mUpStack = false;
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        mUpStack = false;
    }

    private async void btnClearCache_Clicked(object sender, EventArgs e)
    {
        try
        {
            // The success alert appears only if clearing finishes without an exception.
            await App.Api.Storage.ClearIconCache();
            await DisplayAlert("", "Cache cleared OK", "OK");
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while attempting to edit fences", LogItemTypeEnum.General);
        }
    }


    private async void btnFences_Clicked(object sender, EventArgs e)
    {
        Coordinates lPosition = null;

        try
        {
            if (await App.Api.GetFences())
            {
                // The fence editor centres on the API's map position if one exists, else on the
                // device's current location, else it gets null.
                if (App.Api.MapPosition != null)
                {
                    lPosition = new Coordinates { Latitude = App.Api.MapPosition.Latitude,
                        Longitude = App.Api.MapPosition.Longitude };
                }
                else if (App.Instance.CurrentLocation != null)
                {
                    lPosition = new Coordinates
                    {
                        Latitude = App.Instance.CurrentLocation.Latitude,
                        Longitude = App.Instance.CurrentLocation.Longitude
                    };
                }

                EditFencesPage lFences = new EditFencesPage(App.Api.Fences, lPosition);
                await Application.Current.MainPage.Navigation.PushModalAsync(lFences);
            }
            else
            {
                await DisplayAlert("", "Unable to retrieve fences at the moment", "OK");
            }
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message +  " occurred while attempting to edit fences", LogItemTypeEnum.General);
        }
    }
}
