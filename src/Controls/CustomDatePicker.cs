#if ANDROID
using Android.App;
using Android.Content;
using Android.Widget;
#endif
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using System;
namespace SolbeTro.Controls;

public class CustomDatePicker : Microsoft.Maui.Controls.DatePicker
{
    /// <summary>
    /// Opens the native picker by simulating a tap on the platform view, so the handler's click
    /// logic runs as if the user tapped.
    /// </summary>
    public void Open()
    {
        OpenDatePicker();
    }
    private void OpenDatePicker()
    {
        try
        {
            var platformHandler = this.Handler as DatePickerHandler;
            var platformDatePicker = platformHandler?.PlatformView;
            // Before a handler is attached there is no platform view, and the call does nothing.
            if (platformDatePicker == null)
                return;
#if ANDROID
            platformDatePicker.PerformClick();
#endif
        }
        catch (Exception ex)
        {
            // Any exception from the click is swallowed, so a failed open leaves the picker closed
            // without reporting.
            ex.ToString();
        }
    }
    public event EventHandler<DateChangedEventArgs> OkPressed;


    public CustomDatePicker()
    {
        // DateSelected fires only when the date actually changes, so picking the same date raises
        // no OkPressed from here.
        this.DateSelected += OnDateSelected;
        this.HandlerChanged += OnHandlerChanged;
    }
    private void OnDateSelected(object? sender, DateChangedEventArgs e)
    {
        OkPressed?.Invoke(this, e);
    }
    /// <summary>
    /// Raises OkPressed with null event args, so subscribers must allow a null
    /// DateChangedEventArgs.
    /// </summary>
    public void TriggerOkPressed()
    {
        OkPressed?.Invoke(this, null);
    }
    private void OnHandlerChanged(object sender, EventArgs e)
    {
        if (this.Handler != null)
        {
            SetupPlatformSpecificHandling();
        }
    }

    private void SetupPlatformSpecificHandling()
    {
        if (this.Handler is DatePickerHandler platformHandler)
        {
            var platformDatePicker = platformHandler.PlatformView;
        }
    }
    /// <summary>
    /// Runs alongside the HandlerChanged event subscribed in the constructor, so
    /// SetupPlatformSpecificHandling runs twice per handler change.
    /// </summary>
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();

        if (this.Handler != null)
        {
            SetupPlatformSpecificHandling();
        }
    }
}

#if ANDROID
/// <summary>
/// Handler that shows its own DatePickerDialog on tap, so the OK and Cancel buttons can be coloured
/// and OK always notifies the control.
/// </summary>
public class CustomDatePickerHandler : DatePickerHandler
{
    /// <summary>
    /// One dialog per handler, created on first tap and reused afterwards.
    /// </summary>
    private Android.App.DatePickerDialog? _datePickerDialog;
    public CustomDatePickerHandler() : base(CustomMapper)
    {
    }
    /// <summary>
    /// Colours the dialog buttons once it is shown, because GetButton returns null before the
    /// dialog is shown.
    /// </summary>
    private class DialogShowListener : Java.Lang.Object, Android.Content.IDialogInterfaceOnShowListener
    {
        private readonly Android.App.DatePickerDialog _dialog;


        public DialogShowListener(Android.App.DatePickerDialog dialog)
        {
            _dialog = dialog;
        }

        // Implement IDialogInterfaceOnShowListener.OnShow.
        
        public void OnShow(IDialogInterface? dialogInterface)
        {
            // Colour the OK and Cancel buttons so they're visible.
            var okButton = _dialog.GetButton((int)DialogButtonType.Positive);
            if (okButton != null)
            {
                okButton.SetTextColor(Android.Graphics.Color.ParseColor("#249143"));
            }
            var cancelButton = _dialog.GetButton((int)DialogButtonType.Negative);
            if (cancelButton != null)
            {
                cancelButton.SetTextColor(Android.Graphics.Color.ParseColor("#e64637"));
            }
        }
    }
    public static void MapDatePicker(IViewHandler handler, Microsoft.Maui.Controls.DatePicker datePicker)
    {

        // Only an EditText platform view gets the click hook; on any other view type this mapper
        // does nothing.
        if (handler.PlatformView is EditText editText)
        {
            var customDatePicker = handler.VirtualView as CustomDatePicker;
            // Plain DatePicker controls keep the default behaviour; only CustomDatePicker gets the
            // custom dialog.
            if (customDatePicker == null)
                return;
            editText.Click += (s, e) =>
            {
                // DatePickerDialog needs an Activity context; any other context skips showing the
                // dialog.
                if (handler.MauiContext?.Context is not Activity activity)
                    return;
                var h = handler as CustomDatePickerHandler;
                if (h?._datePickerDialog == null)
                {
                    // Theme 0 uses the activity's default dialog theme.
                    var theme = 0;
                    h._datePickerDialog = new DatePickerDialog(
                        activity,theme ,
                       
                        (sender, args) =>
                        {
                            // A changed date raises OkPressed through DateSelected; an unchanged one
                            // through TriggerOkPressed, so OK raises it once either way.
                            bool lUnchanged = customDatePicker.Date == args.Date;
                            customDatePicker.Date = args.Date;
                            if (lUnchanged)
                                customDatePicker.TriggerOkPressed();
                        },
                        customDatePicker.Date.Year,
                        customDatePicker.Date.Month - 1,
                        customDatePicker.Date.Day);
                }
                else
                {
                    // On reuse, the dialog is synced to the control's current date, which may have
                    // changed since the last time it was shown.
                    h._datePickerDialog.UpdateDate(
                        customDatePicker.Date.Year,
                        customDatePicker.Date.Month - 1,
                        customDatePicker.Date.Day);
                }
                
                  // The listener is set again before every Show, replacing the previous one.
                  h._datePickerDialog.SetOnShowListener(new DialogShowListener(h._datePickerDialog));   
                

              h._datePickerDialog.Show();

            };
        }
    }

    /// <summary>
    /// Builds on the stock DatePickerHandler mapper and adds a "DatePicker" key, so every standard
    /// property mapping still runs.
    /// </summary>
    public static IPropertyMapper<Microsoft.Maui.Controls.DatePicker, DatePickerHandler> CustomMapper =
    new PropertyMapper<Microsoft.Maui.Controls.DatePicker, DatePickerHandler>(DatePickerHandler.Mapper)
    {
        ["DatePicker"] = MapDatePicker
    };
}
#endif
