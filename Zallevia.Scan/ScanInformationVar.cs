using System.Drawing;
using System.Net;

namespace Zallevia.Scan
{
    /// <summary>
    /// One device that answered a scan.
    /// </summary>
    public class ScanInformationVar
    {
        #region Fields

        private Image _deviceImage;

        #endregion

        #region Properties

        public string DeviceName { get; set; }

        /// <summary>
        /// The address the answer came from, as text.
        /// </summary>
        public string Address { get; set; }

        public string MAC { get; set; }

        public IPAddress IPAddress { get; set; }

        /// <summary>
        /// A small device picture, drawn on first read, so that a scan itself never needs GDI+.
        /// </summary>
        public Image DeviceImage
        {
            get
            {
                if (_deviceImage == null)
                {
                    var bitmap = new Bitmap(32, 32);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.White);
                        graphics.FillRectangle(Brushes.SteelBlue, 4, 6, 24, 20);
                        graphics.FillRectangle(Brushes.LimeGreen, 7, 9, 4, 4);
                    }
                    _deviceImage = bitmap;
                }
                return _deviceImage;
            }
        }

        #endregion
    }
}
