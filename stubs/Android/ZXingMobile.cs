// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanner as the app calls it: Scan waits for the code the person
// scans (console: scan TEXT; back cancels and gives null, as the real scanner does).
using System.Threading.Tasks;
using Android.Content;
using Android.Host;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public MobileBarcodeScanner(Context context) { }
        public bool UseCustomOverlay { get; set; }
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public string CameraUnsupportedMessage { get; set; }
        public Task<ZXing.Result> Scan() { return AndroidHost.BeginScan(this); }
    }
}
