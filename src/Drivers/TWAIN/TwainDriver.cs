/*
 * Gives the app its own scan driver type, adding nothing to ScanManager.
 */
using vs2012lib.Scan.Drivers.TWAIN;

namespace SAMOScan.Drivers.TWAIN
{
    public class TwainDriver : ScanManager
    {
        public TwainDriver()
            : base()
        {
        }
    }
}
