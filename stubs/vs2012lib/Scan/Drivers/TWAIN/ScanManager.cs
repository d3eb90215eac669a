// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
using System;
using System.Threading;

namespace vs2012lib.Scan.Drivers.TWAIN
{
    /// <summary>
    /// The scan manager that reports through events: Scan returns at once, and the result comes as
    /// ScanEnd or Error.
    /// </summary>
    public class ScanManager : vs2012lib.Scan.ScanManager
    {
        public event EventInvokedHandler EventInvoked;

        /// <summary>
        /// Posts the job to the SynchronizationContext current at the call, so that it runs after
        /// the caller has returned to it. ScanEnd is passed on with this manager as the latest
        /// sender and the job as Args; a failure raises Error with the exception as Args.
        /// </summary>
        public void Scan(ScanDeviceHandling handling, ScanFormat format, int dpi, ScanColorMode colorMode)
        {
            SynchronizationContext.Current.Post(state =>
            {
                ScanJob job = new ScanJob(handling, format, dpi, colorMode);
                job.EventInvoked += e => this.EventInvoked?.Invoke(e.Push(this, EventType.ScanEnd, job));

                try
                {
                    this.CheckConnected();
                    job.Run();
                }
                catch (Exception exception)
                {
                    this.EventInvoked?.Invoke(new EventStack(this, EventType.Error, exception));
                }
            }, null);
        }
    }
}
