// Stand-in for a scanner, which no machine here has: one device whose pages are blank white A4
// sheets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using vs2012lib.Scan.Drivers.TWAIN;

namespace vs2012lib.Scan
{
    internal static class StandInScanner
    {
        public const string ID = "Stand-in scanner";

        /// <summary>
        /// The A4 sheet, in inches.
        /// </summary>
        public const double SheetWidth = 8.27;
        public const double SheetHeight = 11.69;

        public static ScanDeviceHandlingCapabilities Capabilities { get; } = new ScanDeviceHandlingCapabilities() { Flatbed = true, Feeder = true, Duplex = true };

        /// <summary>
        /// Flatbed and feeder give one page, duplex two: the front and the back. A DPI that gives
        /// no pixels throws.
        /// </summary>
        public static List<BitmapSource> Scan(ScanDeviceHandling handling, int dpi, ScanColorMode colorMode)
        {
            PixelFormat pixelFormat = colorMode == ScanColorMode.Color ? PixelFormats.Rgb24 : colorMode == ScanColorMode.Grayscale ? PixelFormats.Gray8 : PixelFormats.BlackWhite;
            int width = (int)Math.Round(SheetWidth * dpi);
            int height = (int)Math.Round(SheetHeight * dpi);
            int stride = (width * pixelFormat.BitsPerPixel + 7) / 8;

            // All bits set is white in each of the three formats.
            byte[] pixels = Enumerable.Repeat((byte)0xFF, stride * height).ToArray();
            BitmapSource page = BitmapSource.Create(width, height, dpi, dpi, pixelFormat, null, pixels, stride);

            return Enumerable.Repeat(page, handling == ScanDeviceHandling.Duplex ? 2 : 1).ToList();
        }
    }
}
