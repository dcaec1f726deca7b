/*
 * Shows and edits the settings of the device selected in App.Api, plus its three alert contacts.
 * The constructor starts LoadPage, which fetches the alert contacts, fills the labels from the
 * logged-in account's text and the fields from the device, and builds one label-and-switch row per
 * EnabledAlerts entry under each contact. CMBlue_Clicked reads those rows back by position,
 * rebuilds the three AlertContactV2 entries with IDX 1 to 3 and sends the device through
 * UpdateDevice. The device's AlertContacts object carries data from load to save. Meanwhile the
 * speed slider and text box mirror each other, and the UID box is held at mUID.
 */
using CommunityToolkit.Maui.Core;
using SolbeTro;

namespace SolbeTro;

public partial class DevicePage : ContentPage
{

    DeviceSettings mSettings;
    string mUID = ""; // Used to reset user UID to original ID in case it is changed on the page

    /// <summary>
    /// Looks the contacts up by the selected device's dbID. With no selected device it skips the
    /// API call.
    /// </summary>
    async Task<AlertContacts> GetAlertContacts()
    {
        CMDevice? lDevice = App.Api.SelectedDevice;
        AlertContacts? lSettings = null;
        if (lDevice != null)
        {
            lSettings = await App.Api.GetDeviceAlertContacts(lDevice.dbID);

        }

        return lSettings;
    }

    /// <summary>
    /// LoadPage is async void, so the constructor returns before loading finishes. Load errors are
    /// handled inside LoadPage, not here.
    /// </summary>
    public DevicePage()
    {
        InitializeComponent();

        LoadPage();

    }

    /// <summary>
    /// The spinner is shown before the try block and hidden after the catch, so it stops both on
    /// success and on a caught failure.
    /// </summary>
    async void LoadPage()
    {
        TapGestureRecognizer tap = new TapGestureRecognizer();
        CMDevice? lDevice = App.Api.SelectedDevice;
        AccountObj? lAccount = App.Api.CurrentLogin;

        Loading.IsVisible = true;
        Loading.IsRunning = true;

        try
        {
            Grid tGrid;
            Label tLabel;
            Switch tSwitch;

            if (lDevice != null)
            {
                // Nulling first means that if the API call throws, the device is left with no
                // contacts. CMBlue_Clicked then refuses to save rather than rebuilding from stale
                // data.
                lDevice.AlertContacts = null;
                lDevice.AlertContacts = await GetAlertContacts();   // New API to retieve alert contact settings

                // TxtUID_TextChanged resets the UID box to mUID whenever the two differ. mUID must
                // therefore hold the device UID before txtUID.Text is set below, or the box would
                // snap back to the empty string.
                mUID = lDevice.UID;

                // GetAlertContacts returns null when no device is selected. Inside this branch a
                // null result from the API makes the next lines throw, and the catch below then
                // shows the failure to communicate.
                AlertContacts lContacts = lDevice.AlertContacts;



                // lAccount is not checked before use here. A null login throws into the catch,
                // where the toast text falls back to User.FailToComText.
                lblTitle.Text = lAccount.DeviceSettingsText;
                btnSave.Text = lAccount.SaveText;

                txtUID.Text = lDevice.UID;
                lblName.Text = lAccount.NameText;
                txtName.Text = lDevice.Name;
                lblDSTEnabled.Text = lAccount.DSTText;
                chkDSTEnabled.IsToggled = lDevice.DSTEnabled;
                lblLowBatt.Text = lAccount.LowBattTxt;
                txtLowBatt.Text = lDevice.LowBatteryLevel.ToString();
                lblSpeed.Text = lAccount.MaxSpeedTxt;
                txtSpeed.Text = lDevice.MaxSpeed.ToString();
                lblNotes.Text = lAccount.NotesTxt;
                txtNotes.Text = lDevice.Notes;
                // Setting the slider after the text box raises SldSpeed_ValueChanged, which writes
                // the integer part of the value back into txtSpeed.
                sldSpeed.Value = lDevice.MaxSpeed;

                // Alert Contacts
                lblContact1Title.Text = lAccount.AlertCont1Text;
                lblContact1.Text = lAccount.ContactText;
                txtContact1.Text = lContacts.Contact1;
                txtContact1.Placeholder = lAccount.EnterContactPlaceholder;

                // Clearing keeps a repeated load from stacking a second set of switch rows under
                // each contact.
                Contact1Stack.Children.Clear();
                Contact2Stack.Children.Clear();
                Contact3Stack.Children.Clear();

                // Setup the alert settings

                AlertContactV2? lSetting = lDevice.AlertContacts.AlertContactSettings
                    .Find(x => x.IDX == 1);

                // If no stored setting has IDX 1, a new default AlertContactV2 is used. The rows
                // are still built, and their initial state comes from that object's AlertTypes.
                if (lSetting == null)
                {
                    lSetting = new AlertContactV2();
                }

                // Contact 1
                foreach (EnableAlerts alert in lDevice.AlertContacts.EnabledAlerts)
                {
                    // Each row has a star-width column for the alert name and a fixed 100-unit
                    // column for the switch. Rows are added in EnabledAlerts order, which the save
                    // handler depends on.
                    tGrid = new Grid();
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });

                    tLabel = new Label()
                    {
                        Text = alert.AlertName
                    };

                    // The switch is on only when every bit of alert.AlertType is set in the
                    // contact's AlertTypes. For example, AlertType 4 with AlertTypes 6 gives 6 & 4
                    // = 4, so it is on; with AlertTypes 3 it gives 0, so it is off. An AlertType
                    // of 0 always compares equal and shows as on.
                    tSwitch = new Switch()
                    {
                        IsToggled = (alert.AlertType & lSetting.AlertTypes) == alert.AlertType
                    };

                    tGrid.Children.Add(tLabel);
                    tGrid.Children.Add(tSwitch);

                    Grid.SetColumn(tLabel, 0);
                    Grid.SetColumn(tSwitch, 1);

                    Contact1Stack.Children.Add(tGrid);

                }

                // Contact 2

                lblContact2Title.Text = lAccount.AlertCont2Text;
                lblContact2.Text = lAccount.ContactText;
                txtContact2.Text = lContacts.Contact2;
                txtContact2.Placeholder = lAccount.EnterContactPlaceholder;

                // Same lookup and default as for contact 1, here for the entry with IDX 2.
                lSetting = lDevice.AlertContacts.AlertContactSettings
                    .Find(x => x.IDX == 2);

                if (lSetting == null)
                {
                    lSetting = new AlertContactV2();
                }


                foreach (EnableAlerts alert in lDevice.AlertContacts.EnabledAlerts)
                {
                    tGrid = new Grid();
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });

                    tLabel = new Label()
                    {
                        Text = alert.AlertName
                    };

                    tSwitch = new Switch()
                    {
                        IsToggled = (alert.AlertType & lSetting.AlertTypes) == alert.AlertType
                    };

                    tGrid.Children.Add(tLabel);
                    tGrid.Children.Add(tSwitch);

                    Grid.SetColumn(tLabel, 0);
                    Grid.SetColumn(tSwitch, 1);

                    Contact2Stack.Children.Add(tGrid);

                }

                // Contact 3

                lblContact3Title.Text = lAccount.AlertCont3Text;
                lblContact3.Text = lAccount.ContactText;
                txtContact3.Text = lContacts.Contact3;
                txtContact3.Placeholder = lAccount.EnterContactPlaceholder;


                // Same lookup and default for the entry with IDX 3.
                lSetting = lDevice.AlertContacts.AlertContactSettings
                    .Find(x => x.IDX == 3);

                if (lSetting == null)
                {
                    lSetting = new AlertContactV2();
                }


                foreach (EnableAlerts alert in lDevice.AlertContacts.EnabledAlerts)
                {
                    tGrid = new Grid();
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                    tGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = 100 });

                    tLabel = new Label()
                    {
                        Text = alert.AlertName
                    };

                    tSwitch = new Switch()
                    {
                        IsToggled = (alert.AlertType & lSetting.AlertTypes) == alert.AlertType
                    };

                    tGrid.Children.Add(tLabel);
                    tGrid.Children.Add(tSwitch);

                    Grid.SetColumn(tLabel, 0);
                    Grid.SetColumn(tSwitch, 1);

                    Contact3Stack.Children.Add(tGrid);

                }


                // Settings
                LowBattGrid.IsVisible = (lDevice.AppOptions & 64) > 0;
                // AppOptions and AccOptions are bit masks. With AppOptions 192 (64 + 128), both
                // grids qualify, but MaxSpeedGrid also needs bit 131072 set in the account's
                // AccOptions.
                MaxSpeedGrid.IsVisible = ((lDevice.AppOptions & 128) > 0) && ((lAccount.AccOptions & 131072) > 0);


                // This runs after the option checks, so a device without AdminEnabled hides these
                // grids whatever the flags above allowed.
                if (!lDevice.AdminEnabled)
                {
                    UIDGrid.IsVisible = false;
                    NameGrid.IsVisible = false;
                    LowBattGrid.IsVisible = false;
                    MaxSpeedGrid.IsVisible = false;
                    NotesGrid.IsVisible = false;

                }

            } // if lDevice != null
        }
        catch (Exception)
        {
            // lAccount may be null here, hence the fallback to the static User text.
            await App.MakeToast(lAccount?.FailToComText ?? User.FailToComText, ToastDuration.Long);
        }

        Loading.IsVisible = false;
        Loading.IsRunning = false;

    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        // The page is expected to sit on the modal stack, and this removes the top modal page.
        Application.Current.MainPage.Navigation.PopModalAsync();

    }

    /// <summary>
    /// Both numbers are parsed before anything on the device is changed, so a rejected entry leaves
    /// the device object untouched.
    /// </summary>
    private async void CMBlue_Clicked(object sender, EventArgs e)
    {
        CMDevice? lDevice = App.Api.SelectedDevice;
        AccountObj? lAccount = App.Api.CurrentLogin;
        double lLowBatt = 0;
        int lMaxSpeed = 0;

        if (lDevice != null)
        {
            if (lAccount != null)
            {
                AlertContacts lContacts;
                AlertContactV2 tSetting;
                int tCount = 0;


                if (!double.TryParse(txtLowBatt.Text, out lLowBatt))
                {
                    await App.MakeToast("The Low Battery Level must be a number", ToastDuration.Long);
                    return;
                }

                if (!int.TryParse(txtSpeed.Text, out lMaxSpeed))
                {
                    await App.MakeToast("Max Speed must be an integer", ToastDuration.Long);
                    return;
                }


                tCount = 0;
                lContacts = lDevice.AlertContacts;
                // Without loaded alert contacts there is nothing to rebuild them from.
                if (lContacts == null)
                {
                    await App.MakeToast(lAccount.FailedSaveDevText, ToastDuration.Long);
                    return;
                }

                // These assignments change the in-memory device before UpdateDevice runs. If the
                // API call fails, the edited values stay on lDevice.
                lDevice.Name = txtName.Text;
                lDevice.DSTEnabled = chkDSTEnabled.IsToggled;
                lDevice.LowBatteryLevel = lLowBatt;
                lDevice.MaxSpeed = lMaxSpeed;
                lDevice.Notes = txtNotes.Text;

                int tAlert = 0;
                // The settings list is emptied and refilled with exactly three entries, IDX 1, 2
                // and 3, whatever the API returned earlier.
                lContacts.AlertContactSettings.Clear();

                tSetting = new AlertContactV2();
                tSetting.Contact = txtContact1.Text;

                foreach (View? c in Contact1Stack.Children)
                {
                    var lGrid = c as Grid;
                    if (lGrid != null)
                    {
                        foreach (View? v in lGrid.Children)
                        {
                            if (v is Switch)
                            {
                                var s = v as Switch;
                                if (s != null)
                                {
                                    if (s.IsToggled)
                                    {
                                        // tCount counts switches across the rows, so the nth
                                        // switch maps to EnabledAlerts[n], matching the order
                                        // LoadPage built them in. For example, with alert types 1,
                                        // 4 and 8 and switches on, off, on, tAlert becomes 1 | 8 =
                                        // 9.
                                        tAlert |= (int)lDevice.AlertContacts.EnabledAlerts[tCount].AlertType;
                                    }
                                    tCount++;
                                }
                            }
                        }
                    }

                }

                // The combined bits become the contact's AlertTypes flags value.
                tSetting.AlertTypes = (AlertTypesV2)tAlert;
                tSetting.IDX = 1;
                lContacts.AlertContactSettings.Add(tSetting);

                // Alert 2
                tCount = 0;
                // Both the switch index and the bit accumulator restart for each contact, since
                // every stack holds its own full set of rows.
                tAlert = 0;
                tSetting = new AlertContactV2();
                tSetting.Contact = txtContact2.Text;

                foreach (View? c in Contact2Stack.Children)
                {
                    var lGrid = c as Grid;
                    if (lGrid != null)
                    {
                        foreach (View? v in lGrid.Children)
                        {
                            if (v is Switch)
                            {
                                var s = v as Switch;
                                if (s != null)
                                {
                                    if (s.IsToggled)
                                    {
                                        tAlert |= (int)lDevice.AlertContacts.EnabledAlerts[tCount].AlertType;
                                    }
                                    tCount++;
                                }
                            }
                        }
                    }
                }

                tSetting.AlertTypes = (AlertTypesV2)tAlert;
                tSetting.IDX = 2;
                lContacts.AlertContactSettings.Add(tSetting);

                // Alert 3
                tCount = 0;
                tAlert = 0;
                tSetting = new AlertContactV2();
                tSetting.Contact = txtContact3.Text;

                foreach (View? c in Contact3Stack.Children)
                {
                    var lGrid = c as Grid;
                    if (lGrid != null)
                    {
                        foreach (View? v in lGrid.Children)
                        {
                            if (v is Switch)
                            {
                                var s = v as Switch;
                                if (s != null)
                                {
                                    if (s.IsToggled)
                                    {
                                        tAlert |= (int)lDevice.AlertContacts.EnabledAlerts[tCount].AlertType;
                                    }
                                    tCount++;
                                }
                            }
                        }
                    }
                }


                tSetting.AlertTypes = (AlertTypesV2)tAlert;
                tSetting.IDX = 3;
                lContacts.AlertContactSettings.Add(tSetting);

                // Only the result of UpdateDevice decides which toast appears. The local changes
                // stay either way.
                if (await App.Api.UpdateDevice(lDevice))
                {
                    await App.MakeToast(lAccount.DevSettingsSavedText, ToastDuration.Long);
                }
                else
                {
                    await App.MakeToast(lAccount.FailedSaveDevText, ToastDuration.Long);
                }
            }
        }
    }

    private void SldSpeed_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        // The cast truncates, so 57.8 becomes 57. Writing the text fires TxtSpeed_TextChanged,
        // which sets the slider to 57 and raises this handler once more with the same text, so the
        // pair settles. At 0 the text box is disabled.
        int lValue = (int)e.NewValue;

        txtSpeed.IsEnabled = lValue > 0;
        txtSpeed.Text = lValue.ToString();
    }

    private void TxtSpeed_TextChanged(object sender, TextChangedEventArgs e)
    {
        int lValue = 0;

        // Text that does not parse as an integer leaves the slider where it is. Parsed values are
        // set on the slider directly, and the slider keeps them within its own range.
        if (int.TryParse(e.NewTextValue, out lValue))
        {
            sldSpeed.Value = lValue;
        }
    }

    private void ContentPage_Disappearing(object sender, EventArgs e)
    {
        // When ApiAccess.IsIOSSwipe is set, leaving the page also pops the top modal page, but
        // only if the modal stack holds one.
        if (ApiAccess.IsIOSSwipe)
        {
            if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                Application.Current.MainPage.Navigation.PopModalAsync();
            }
        }
    }

    private void TxtUID_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Any edit is undone by writing mUID back. That raises this handler again, and the
        // equality check then stops the repeat.
        if (txtUID.Text != mUID)
        {
            txtUID.Text = mUID;
        }
    }
}
