// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
namespace vs2012lib.Scan
{
    // The three Common enums have the members of the TWAIN ones in the same order, so each casts to
    // its TWAIN twin.

    public enum ScanDeviceHandlingCommon
    {
        Flatbed,
        Feeder,
        Duplex
    }

    public enum ScanFormatCommon
    {
        Pdf,
        Bmp,
        Jpeg,
        Png
    }

    public enum ScanColorModeCommon
    {
        Color,
        Grayscale,
        BlackAndWhite
    }

    public class ScanDeviceHandlingCapabilities
    {
        public bool Flatbed { get; set; }

        public bool Feeder { get; set; }

        public bool Duplex { get; set; }
    }
}
