/*
 * Lets the user pick a speed unit, a date format and a language for the logged-in account.
 * LoadPage builds three fixed option lists and matches each stored account value to an entry by
 * ID. It keeps the current choice in the shared App.Api selection properties. Tapping a row opens
 * a SettingsList modal, and its SettingChanged callback writes the picked entry back to App.Api
 * and the row label. Saving copies each non-null selection into the account by casting its ID to
 * the enum, then calls UpdateAccount.
 */
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;

namespace SolbeTro;

public partial class AccountSettings : ContentPage
{
    /// <summary>
    /// Set true when a SettingsList modal is pushed, and cleared when that popup reports loaded or
    /// this page appears or disappears.
    /// </summary>
    private bool mUpStack = false;
    /// <summary>
    /// Each entry's ID is its enum value, because saving casts the ID straight to the enum.
    /// </summary>
    private List<BaseModel> mDistances = new List<BaseModel>();
    private List<BaseModel> mFormats = new List<BaseModel>();
    private List<BaseModel> mLanguages = new List<BaseModel>();

    /// <summary>
    /// Raised on every Appearing, with null event args.
    /// </summary>
    public event EventHandler PopupLoaded;
    public AccountSettings()
    {
        InitializeComponent();
        LoadPage();
    }

    private void LoadPage()
    {
        AccountObj lAccount = App.Api.CurrentLogin;
        TapGestureRecognizer lGR = new TapGestureRecognizer();
        // One recognizer is shared by all three rows, so Setting_Tapped tells them apart by
        // sender.
        lGR.Tapped += Setting_Tapped!;

        SpeedGrid.GestureRecognizers.Add(lGR);
        DateGrid.GestureRecognizers.Add(lGR);
        LanguageGrid.GestureRecognizers.Add(lGR);

        lblTitle.Text = lAccount.AccountSettingsText;
        btnSave.Text = lAccount.SaveText;

        mDistances.Add(new BaseModel() { ID = 0, Name = "mph" });
        mDistances.Add(new BaseModel() { ID = 1, Name = "kph" });

        mFormats.Add(new BaseModel() { ID = 0, Name = "day/month/year" });
        mFormats.Add(new BaseModel() { ID = 1, Name = "month/day/year" });

        mLanguages.Add(new BaseModel() { ID = 0, Name = "English" });
        mLanguages.Add(new BaseModel() { ID = 1, Name = "French" });
        mLanguages.Add(new BaseModel() { ID = 2, Name = "Spanish" });
        mLanguages.Add(new BaseModel() { ID = 3, Name = "Dutch" });
        mLanguages.Add(new BaseModel() { ID = 4, Name = "German" });
        mLanguages.Add(new BaseModel() { ID = 5, Name = "Italian" });


        lblSpeedText.Text = lAccount.UnitSpeedText;
        lblDateText.Text = lAccount.DateFormatText;

        // Clears selections left in the shared App.Api from an earlier visit, so they are not
        // saved from this page.
        App.Api.SelectedUnitSpeed = null;
        App.Api.SelectedDateFormat = null;
        App.Api.SelectedLanguage = null;

        if (lAccount.DistanceUnits != null)
        {
            // Find returns null when no ID matches, and the label then keeps its XAML text.
            App.Api.SelectedUnitSpeed = mDistances.Find(x => x.ID == (int)lAccount.DistanceUnits!);
        }

        if (App.Api.SelectedUnitSpeed != null)
        {
            lblSpeed.Text = App.Api.SelectedUnitSpeed.Name;
        }

        if (lAccount.DateFormat != null)
        {
            App.Api.SelectedDateFormat = mFormats.Find(x => x.ID == (int)lAccount.DateFormat!);
        }

        if (App.Api.SelectedDateFormat != null)
        {
            lblDate.Text = App.Api.SelectedDateFormat.Name;
        }

        if (lAccount.Lang != null)
        {
            App.Api.SelectedLanguage = mLanguages.Find(x => x.ID == (int)lAccount.Lang!);
        }

        if (App.Api.SelectedLanguage != null)
        {
            lblLanguage.Text = App.Api.SelectedLanguage.Name;
        }
    }

    void Setting_Tapped(object sender, EventArgs e)
    {
        SettingsList lSettings;

        // Any sender other than the speed and date rows opens the language list.
        if (sender == SpeedGrid)
        {
            lSettings = new SettingsList(0, mDistances);
        }
        else if (sender == DateGrid)
        {
            lSettings = new SettingsList(1, mFormats);
        }
        else
        {
            lSettings = new SettingsList(2, mLanguages);
        }

        // Each tap creates a new SettingsList, so handlers are attached to that instance only.
        lSettings.SettingChanged += LSettings_SettingChanged;
        lSettings.PopupLoaded += Popup_Loaded;

        mUpStack = true;
        // Not awaited, so the handler returns before the modal is shown.
        Application.Current!.MainPage!.Navigation.PushModalAsync(lSettings);
    }

    /// <summary>
    /// Mode is the first argument given to SettingsList. Mode 2, and any other value, falls to the
    /// language case.
    /// </summary>
    private void LSettings_SettingChanged(int Mode, BaseModel Setting)
    {
        switch (Mode)
        {
            case 0:
                App.Api.SelectedUnitSpeed = Setting;
                lblSpeed.Text = Setting.Name;
                break;

            case 1:
                App.Api.SelectedDateFormat = Setting;
                lblDate.Text = Setting.Name;
                break;

            default:
                App.Api.SelectedLanguage = Setting;
                lblLanguage.Text = Setting.Name;
                break;
        }
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        Application.Current!.MainPage!.Navigation.PopModalAsync();
    }

    
    /// <summary>
    /// Fields with no selection keep their stored account value.
    /// </summary>
    private async void CMBlue_Clicked(object sender, EventArgs e)
    {
        AccountObj lAccount = App.Api.CurrentLogin;
        bool lLanguage = false;

        if (App.Api.SelectedUnitSpeed != null)
        {
            // The enum value is the list ID, so 1 ("kph") is stored as DistanceUnits value 1.
            lAccount.DistanceUnits = (DistanceUnits)App.Api.SelectedUnitSpeed.ID;
        }

        if (App.Api.SelectedDateFormat != null)
        {
            lAccount.DateFormat = (DateFormat)App.Api.SelectedDateFormat.ID;
        }

        if (App.Api.SelectedLanguage != null)
        {
            // Flags a real language change. A stored Lang of 0 with Spanish (ID 2) selected gives
            // true, while picking the same language again gives false.
            if (lAccount.Lang != (Language)App.Api.SelectedLanguage.ID)
            {
                lLanguage = true;
            }
            lAccount.Lang = (Language)App.Api.SelectedLanguage.ID;
        }

        // On failure the page stays open and the selections are kept, so the user can save again.
        if (await App.Api.UpdateAccount() == true)
        {
            if (lLanguage == true)
            {
                await App.MakeToast(lAccount.LangChangeText, ToastDuration.Long);
            }
            else
            {
                await App.MakeToast(lAccount.AccountSettingsSavedText, ToastDuration.Long);
            }
            // The page closes only after the toast has been awaited.
            await Application.Current!.MainPage!.Navigation.PopModalAsync();
        }
        else
        {
            await App.MakeToast(lAccount.FailedSaveAccText, ToastDuration.Long);
        }
    }

    private void Popup_Loaded(object sender, EventArgs e)
    {
        mUpStack = false;
    }

    private void ContentPage_Disappearing(object sender, EventArgs e)
    {
        mUpStack = false;
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        mUpStack = false;
        PopupLoaded?.Invoke(this, null!);
    }
}
