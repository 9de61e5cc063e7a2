// Stand-in for the ZXing.Net.Mobile.Forms package: the camera is the image file named by PHONE_CAMERA
// (PGM, "P5" or "P2"). While the view is scanning and its page is on screen, the file is read every half
// second and decoded with the real ZXing.Net; each frame content that holds a QR code raises OnScanResult once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false,
                propertyChanged: (view, oldValue, newValue) => ((ZXingScannerView)view).StartCamera());

        public event ScanResultDelegate OnScanResult;

        bool cameraOn;
        string lastFrame;

        public bool IsScanning
        {
            get { return (bool)GetValue(IsScanningProperty); }
            set { SetValue(IsScanningProperty, value); }
        }

        void StartCamera()
        {
            if (!IsScanning || cameraOn) return;
            cameraOn = true;
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                cameraOn = IsScanning;
                if (cameraOn && IsOnScreen()) LookAtFrame();
                return cameraOn;
            });
        }

        bool IsOnScreen()
        {
            Element page = this;
            while (page != null && !(page is Page)) page = page.Parent;
            return page != null && page == StandIn.Screen.ShownPage;
        }

        void LookAtFrame()
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CAMERA");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
            byte[] data = File.ReadAllBytes(file);
            string frame = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(data));
            if (frame == lastFrame) return;
            lastFrame = frame;
            Result result = null;
            try
            {
                byte[] gray = ReadPgm(data, out int width, out int height);
                var reader = new BarcodeReaderGeneric();
                reader.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
                reader.Options.TryHarder = true;
                var image = new RGBLuminanceSource(gray, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
                result = reader.Decode(image);
                // A few perfect (generated) codes defeat the finder-pattern search; read those as a pure image.
                reader.Options.PureBarcode = true;
                result = result ?? reader.Decode(image);
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine("[camera] " + file + ": not a readable PGM image");
            }
            if (result != null) OnScanResult?.Invoke(result);
        }

        // A PGM image as 8-bit grey values: "P5" (binary samples) or "P2" (decimal samples).
        static byte[] ReadPgm(byte[] data, out int width, out int height)
        {
            int pos = 0;
            string Token()
            {
                while (pos < data.Length && (data[pos] == '#' || char.IsWhiteSpace((char)data[pos])))
                {
                    if (data[pos] == '#') while (pos < data.Length && data[pos] != '\n') pos++;
                    else pos++;
                }
                int start = pos;
                while (pos < data.Length && !char.IsWhiteSpace((char)data[pos])) pos++;
                return Encoding.ASCII.GetString(data, start, pos - start);
            }

            string magic = Token();
            if (magic != "P5" && magic != "P2") throw new FormatException("not a PGM image");
            width = int.Parse(Token());
            height = int.Parse(Token());
            int max = int.Parse(Token());
            pos++;
            var gray = new byte[width * height];
            for (int i = 0; i < gray.Length; i++)
            {
                int value = magic == "P2" ? int.Parse(Token())
                    : max > 255 ? data[pos + 2 * i] << 8 | data[pos + 2 * i + 1]
                    : data[pos + i];
                gray[i] = (byte)(value * 255 / max);
            }
            return gray;
        }
    }
}

// The app names this namespace of the package in a `using` line without using a type from it.
namespace ZXing.Mobile { static class NamespaceOnly { } }
