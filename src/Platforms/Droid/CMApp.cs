#if ANDROID
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using SolbeTro.Controls;

namespace SolbeTro.Platforms.Droid
{
    /// <summary>
    /// Holds the current Android activity, so code that needs an activity context can reach it; it
    /// is null until set.
    /// </summary>
    public static class CMApp
    {
        public static Android.App.Activity? MainActivity{get;set;}
    }

}
#endif
