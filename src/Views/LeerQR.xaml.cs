/*
 * Opens a ZXing scanner page and handles its first result: scanning stops, the page is popped, and
 * the decoded text is shown. The text is then split on double quotes to fill the code and name
 * fields.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using ZXing;
using ZXing.Common;

namespace LordaTro.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeerQR : ContentPage
    {
        public LeerQR()
        {
            InitializeComponent();
        }

        private void QR(object sender, EventArgs e)
        {
            Scanner();
        }

        async void Scanner()
        {
            var scanPage = new ZXingScannerPage();
            scanPage.Title = "lector QR";

            scanPage.OnScanResult += (result) =>
            {
                // Stopping the scan at once keeps later frames from raising more results while the
                // page closes.
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    Navigation.PopAsync();
                    DisplayAlert("Valor obtenido", result.Text, "ok");
                    txtqr.Text = result.Text;
                    string[] parts = (txtqr.Text ?? string.Empty).Split('"');

                    // Splitting on '"' puts the n-th quoted value at index 2n-1, so index 9 is the
                    // fifth and index 17 the ninth. This needs at least 17 quotes; with fewer,
                    // both fields stay unchanged.
                    if (parts.Length > 17)
                    {
                        txtcodigo.Text = parts[9];
                        txtnombre.Text = parts[17];
                    }
                });
            };

            await Navigation.PushAsync(scanPage);
        }

    }
}
