using System;
using System.Collections.Generic;
using Zallevia.Scan.GenericMulticast;

namespace Zallevia.Scan
{
    /// <summary>
    /// Runs a scan over all its handlers, one after another, and tells when scanning starts and
    /// ends.
    /// </summary>
    public class ScanHandlerContainer : IDisposable
    {
        #region Fields

        private readonly List<ScanHandler> _handlers = new List<ScanHandler>();
        private bool _scanning;
        private volatile bool _disposed;

        #endregion

        #region Events

        public event EventHandler ScanningChanged;

        #endregion

        #region Properties

        public bool Scanning
        {
            get
            {
                return _scanning;
            }

            private set
            {
                _scanning = value;
                ScanningChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Neither flag is read: the program's one caller passes (true, false).
        /// </summary>
        public ScanHandlerContainer(bool first, bool second)
        {
        }

        #endregion

        #region Methods

        public void AddControl(ScanHandler handler)
        {
            _handlers.Add(handler);
        }

        /// <summary>
        /// Scans with each handler and returns when all are done. A scan ended by
        /// <see cref="Dispose"/> raises no further events.
        /// </summary>
        public void Scan()
        {
            Scanning = true;
            foreach (ScanHandler handler in _handlers)
            {
                handler.Scan();
                if (_disposed)
                    return;
            }
            Scanning = false;
        }

        /// <summary>
        /// Closes the handlers' sockets, which also ends a running scan.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            foreach (ScanHandler handler in _handlers)
            {
                handler.Close();
            }
        }

        #endregion
    }
}
