// Stand-in for ZXing.Net.Mobile.Forms: ZXingScannerView. The camera is a device: a caller hands it frames (SendFrame),
// which it decodes with the real ZXing.Net reader while it is scanning, raising OnScanResult with ZXing's Result.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        readonly BarcodeReaderGeneric reader = new BarcodeReaderGeneric();

        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }
        public bool IsTorchOn { get; set; }

        // User entry point: one camera frame, width x height pixels of 1 (luminance), 3 (RGB) or 4 (BGRA) bytes each.
        // Returns what was decoded (null: nothing, or the view is not scanning).
        public Result SendFrame(byte[] pixels, int width, int height)
        {
            int pixelCount = width * height;
            var format = pixels.Length == pixelCount ? RGBLuminanceSource.BitmapFormat.Gray8
                : pixels.Length == 3 * pixelCount ? RGBLuminanceSource.BitmapFormat.RGB24
                : pixels.Length == 4 * pixelCount ? RGBLuminanceSource.BitmapFormat.BGRA32
                : throw new ArgumentException("A frame has 1, 3 or 4 bytes per pixel");
            Result result = null;
            Device.RunOnMainThread(() =>
            {
                if (!IsScanning || !IsEnabled)
                    return;
                result = reader.Decode(pixels, width, height, format);
                if (result != null)
                    OnScanResult?.Invoke(result);
            });
            return result;
        }
    }
}
