/*
 * Wires the four photo buttons of the septic report page to a shared library-photo picker. Each
 * tap handler passes its own PhotoId to GetLibraryPhoto and awaits it.
 */
using Plugin.Media.Abstractions;
using Plugin.Media;
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using MonkeyCache.FileStore;
using MonkeyCache;
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using ValdeVio.Helpers;
using Rg.Plugins.Popup.Pages;
using System.Net.Http;

namespace ValdeVio
{
    public partial class SubmitSepticReportPage : ContentPage
    {
        /// <summary>
        /// Tells GetLibraryPhoto which of the four photo slots the chosen picture belongs to: two
        /// tank slots and two leach slots.
        /// </summary>
        private enum PhotoId
        {
            TankPhoto1,
            TankPhoto2,
            LeachPhoto1,
            LeachPhoto2,
        }

        /// <summary>
        /// The handler is async void, so an exception escaping it would surface on the UI context.
        /// The empty catch discards any failure from the picker instead.
        /// </summary>
        private async void TankPhoto1Button_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GetLibraryPhoto(PhotoId.TankPhoto1);
            }
            catch (Exception) { }
        }

        private async void TankPhoto2Button_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GetLibraryPhoto(PhotoId.TankPhoto2);
            }
            catch (Exception) { }
        }

        private async void LeachPhoto1Button_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GetLibraryPhoto(PhotoId.LeachPhoto1);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This is the last of the four handlers, and it follows the same pattern.
        /// </summary>
        private async void LeachPhoto2Button_Tapped(object sender, EventArgs e)
        {
            try
            {
                await GetLibraryPhoto(PhotoId.LeachPhoto2);
            }
            catch (Exception) { }
        }
    }
}
