/*
 * Carries one device that answered a scan to the handlers of ScanHandler's DeviceScanned event.
 */
using System;

namespace Zallevia.Scan.GenericMulticast
{
    public class ScannedDeviceEventArgs : EventArgs
    {
        public ScannedDeviceEventArgs(ScanInformationVar device)
        {
            Device = device;
        }

        public ScanInformationVar Device { get; }
    }
}
