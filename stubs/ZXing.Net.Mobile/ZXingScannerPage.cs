// Stand-in for ZXing.Net.Mobile.Forms (not available here): the camera scanner page. Nothing is scanned by
// a camera; the phone stand-in calls Scan(text) when the user "scans" a code, which raises OnScanResult
// with a ZXing.Result of the real ZXing.Net package.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(ZXing.Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>The camera reads codes while the page is shown, until the app sets it false.</summary>
        public bool IsScanning { get => Get<bool>(); set => Set(value); }

        protected override void OnAppearing() { base.OnAppearing(); IsScanning = true; }
        protected override void OnDisappearing() { base.OnDisappearing(); IsScanning = false; }

        /// <summary>What the camera does when it reads a QR code: raises OnScanResult if the page is
        /// scanning. False when the code was not taken (page not shown, or scanning stopped).</summary>
        public bool Scan(string text)
        {
            if (!IsScanning) return false;
            OnScanResult?.Invoke(new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE));
            return true;
        }
    }
}
