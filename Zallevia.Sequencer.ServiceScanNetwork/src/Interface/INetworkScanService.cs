/*
 * Contract for starting a network scan, keeping its found devices, and signalling each new device
 * and the scan's end.
 */
using System;
using System.Collections.Generic;
using Zallevia.Scan;

namespace Zallevia.Sequencer.ServiceScanNetwork.Interface
{
    public interface INetworkScanService
    {
        List<ScanInformationVar> ScanResult { get; set; }
        event EventHandler<ScanInformationVar> ScanResultsChanged;
        event EventHandler ScanFinished;
        void ScanNetwork();
    }
}
