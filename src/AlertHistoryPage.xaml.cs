/*
 * Shows the selected device's message history between two picked dates. Loading sets a default
 * seven-day range, and each date change refetches messages from App.Api, stores them on the device
 * and rebinds the list; an iOS swipe away closes the modal.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SolbeTro;
using SolbeTro.Controls;

namespace SolbeTro
{
    public partial class AlertHistoryPage
    {
        public AlertHistoryPage()
        {
            InitializeComponent();

            LoadPage();
        }


        #region Private Methods


        public void LoadPage()
        {
            CMDevice lDevice = App.Api.SelectedDevice;

            var gestureRecognizer = new TapGestureRecognizer();

            // The range covers the last seven whole days: opened on the 10th, it runs from the 3rd
            // to the 10th, both at midnight.
            dtpFrom.Date = DateTime.Now.Date.Subtract(TimeSpan.FromDays(7));
            dtpTo.Date = DateTime.Now.Date;

            if (lDevice != null)
            {
                GetHistory();
            }
        }

        void Back_Tapped(object sender, EventArgs e)
        {
            App.Current.MainPage.Navigation.PopModalAsync();
        }

        private async void GetHistory()
        {
            CMDevice lDevice = App.Api.SelectedDevice;

            if (lDevice != null)
            {
                // The fetched list replaces the device's stored history, so it holds only the
                // latest range queried.
                lDevice.MessageHistory = await App.Api.GetUserMessages(lDevice, dtpFrom.Date, dtpTo.Date);
                // Clearing the source first makes the list rebind even when the same collection
                // object is assigned again.
                lvwHistory.ItemsSource = null;
                lvwHistory.ItemsSource = lDevice.MessageHistory;
                
            }
        }

        private void dtpFrom_DateSelected(object sender, DateChangedEventArgs e)
        {
            GetHistory();
        }

        private void dtpTo_DateSelected(object sender, DateChangedEventArgs e)
        {
            GetHistory();
        }

        #endregion                       

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            if (ApiAccess.IsIOSSwipe)
            {
                if (App.Current.MainPage.Navigation.ModalStack.Count > 0)
                {
                    App.Current.MainPage.Navigation.PopModalAsync();
                }

            }
        }
    }
}
