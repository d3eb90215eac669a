// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
using System;
using System.IO;

using vs2012lib.Fenrevia.Dms.Triedy;
using vs2012lib.Scan.Drivers.TWAIN;

namespace vs2012lib.Scan
{
    /// <summary>
    /// Picks, connects and scans with a device. The only device is the stand-in scanner.
    /// </summary>
    public class ScanManager
    {
        #region Public methods

        /// <summary>
        /// The connected device's ID; null before ConnectDevice.
        /// </summary>
        public string DeviceID { get; private set; }

        /// <summary>
        /// Returns the stand-in scanner's ID, as if it were picked in the source dialog.
        /// </summary>
        public string SelectDevice()
        {
            return StandInScanner.ID;
        }

        public string ConnectDevice(string deviceID)
        {
            if (deviceID != StandInScanner.ID)
            {
                throw new ArgumentException($"Scanner '{deviceID}' nie je k dispozícii.");
            }

            this.DeviceID = deviceID;
            return this.DeviceID;
        }

        public ScanDeviceHandlingCapabilities GetDeviceHandlingCapabilities()
        {
            this.CheckConnected();
            return StandInScanner.Capabilities;
        }

        public string GetScannerProperties()
        {
            ScanDeviceHandlingCapabilities capabilities = this.GetDeviceHandlingCapabilities();
            return $"Scanner: {this.DeviceID}\r\nJednostranne: {capabilities.Flatbed}\r\nPodávač: {capabilities.Feeder}\r\nObojstranne: {capabilities.Duplex}";
        }

        /// <summary>
        /// Runs the scan job on the calling thread and returns its first file.
        /// </summary>
        public DMSFile Scan(ScanDeviceHandlingCommon handling, ScanFormatCommon format, int dpi, ScanColorModeCommon colorMode)
        {
            this.CheckConnected();

            ScanJob job = new ScanJob((ScanDeviceHandling)handling, (ScanFormat)format, dpi, (ScanColorMode)colorMode);
            job.Run();

            return new DMSFile(File.ReadAllBytes(job.Files[0]));
        }

        #endregion

        #region Private methods

        protected void CheckConnected()
        {
            if (this.DeviceID == null)
            {
                throw new InvalidOperationException("Nie je pripojený žiadny scanner.");
            }
        }

        #endregion
    }
}
