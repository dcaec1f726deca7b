/*
 * Shared title and busy flag; the toolkit generates notifying Title and IsBusy properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace SolbeTro.ViewModels
{
    public partial class BaseViewModel : ObservableObject
    {
        [ObservableProperty]
        private string title;

        [ObservableProperty]
        private bool isBusy;
    }
}
