// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
using System.Collections.Generic;

namespace vs2012lib.Scan.Drivers.TWAIN
{
    public enum ScanDeviceHandling
    {
        Flatbed,
        Feeder,
        Duplex
    }

    public enum ScanFormat
    {
        Pdf,
        Bmp,
        Jpeg,
        Png
    }

    public enum ScanColorMode
    {
        Color,
        Grayscale,
        BlackAndWhite
    }

    public enum EventType
    {
        ScanEnd,
        Error
    }

    public delegate void EventInvokedHandler(EventStack e);

    /// <summary>
    /// One event as it is passed on, oldest first: First is where it began, Last the latest to pass
    /// it on.
    /// </summary>
    public class EventStack
    {
        private readonly List<EventStackEntry> entries = new List<EventStackEntry>();

        public EventStack(object sender, EventType eventType, object args)
        {
            this.Push(sender, eventType, args);
        }

        public EventStackEntry First => this.entries[0];

        public EventStackEntry Last => this.entries[this.entries.Count - 1];

        internal EventStack Push(object sender, EventType eventType, object args)
        {
            this.entries.Add(new EventStackEntry() { Sender = sender, EventType = eventType, Args = args });
            return this;
        }
    }

    public class EventStackEntry
    {
        public object Sender { get; set; }

        public EventType EventType { get; set; }

        public object Args { get; set; }
    }
}
