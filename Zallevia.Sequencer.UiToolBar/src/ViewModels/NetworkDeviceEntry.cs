/*
 * Turns one device reported by a scan into a bindable list row. It copies the device's name,
 * address text, MAC and IP object, and converts its drawing image into a WPF ImageSource. The
 * values are copied once in the constructor, and the auto-properties raise no change notices
 * afterwards.
 */
namespace Zallevia.Sequencer.UiToolBar.ViewModels
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Net;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Zallevia.Scan;

    using Microsoft.Practices.Prism.Mvvm;

    public class NetworkDeviceEntry : BindableBase
    {
        public string DeviceIp { get; set; }

        public string DeviceMAC { get; set; }

        public string DeviceName { get; set; }

        public ImageSource DeviceImage { get; set; }

        public IPAddress DeviceIPObject { get; set; }

        public NetworkDeviceEntry(ScanInformationVar device)
        {
            this.DeviceName = device.DeviceName;
            this.DeviceIp = device.Address;
            this.DeviceMAC = device.MAC;
            this.DeviceImage = BitmapToImageSource(device.DeviceImage);
            this.DeviceIPObject = device.IPAddress;
        }

        /// <summary>
        /// The image is encoded as PNG into memory and rewound to position 0 so BitmapImage reads
        /// it from the start. OnLoad makes decoding finish inside EndInit, so the using block can
        /// dispose the stream without losing the pixels.
        /// </summary>
        private BitmapImage BitmapToImageSource(Image bitmap)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.StreamSource = memory;
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.EndInit();

                return bitmapimage;
            }
        }
    }
}
