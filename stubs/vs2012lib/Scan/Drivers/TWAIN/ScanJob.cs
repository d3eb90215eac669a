// Replacement for the vs2012lib scanning library, which can't be had: only the members that SAMOScan calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace vs2012lib.Scan.Drivers.TWAIN
{
    /// <summary>
    /// One scan: takes the pages from the stand-in scanner and writes them into new files in the
    /// temp folder.
    /// </summary>
    public class ScanJob
    {
        #region Attributes

        private readonly ScanDeviceHandling handling;
        private readonly ScanFormat format;
        private readonly int dpi;
        private readonly ScanColorMode colorMode;

        #endregion

        #region Constructors and destructors

        internal ScanJob(ScanDeviceHandling handling, ScanFormat format, int dpi, ScanColorMode colorMode)
        {
            this.handling = handling;
            this.format = format;
            this.dpi = dpi;
            this.colorMode = colorMode;
        }

        #endregion

        #region Public methods

        public List<string> Files { get; } = new List<string>();

        public event EventInvokedHandler EventInvoked;

        /// <summary>
        /// Pdf gives one file with every page; Bmp, Jpeg and Png one file a page. ScanEnd follows
        /// once all are written; a failure throws instead.
        /// </summary>
        internal void Run()
        {
            List<BitmapSource> pages = StandInScanner.Scan(this.handling, this.dpi, this.colorMode);

            if (this.format == ScanFormat.Pdf)
            {
                using (PdfDocument document = new PdfDocument())
                {
                    foreach (BitmapSource page in pages)
                    {
                        PdfPage pdfPage = document.AddPage();
                        pdfPage.Width = XUnit.FromInch(StandInScanner.SheetWidth);
                        pdfPage.Height = XUnit.FromInch(StandInScanner.SheetHeight);

                        // PDFsharp embeds a JPEG as it is.
                        MemoryStream jpeg = new MemoryStream();
                        Save(page, new JpegBitmapEncoder(), jpeg);
                        jpeg.Position = 0;

                        using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                        {
                            graphics.DrawImage(XImage.FromStream(jpeg), 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                        }
                    }

                    document.Save(this.NewFile());
                }
            }
            else
            {
                foreach (BitmapSource page in pages)
                {
                    using (FileStream file = File.Create(this.NewFile()))
                    {
                        Save(page, this.format == ScanFormat.Bmp ? new BmpBitmapEncoder() : this.format == ScanFormat.Jpeg ? new JpegBitmapEncoder() : (BitmapEncoder)new PngBitmapEncoder(), file);
                    }
                }
            }

            this.EventInvoked?.Invoke(new EventStack(this, EventType.ScanEnd, this));
        }

        #endregion

        #region Private methods

        private string NewFile()
        {
            string path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.{this.format.ToString().ToLowerInvariant()}");
            this.Files.Add(path);
            return path;
        }

        private static void Save(BitmapSource page, BitmapEncoder encoder, Stream stream)
        {
            encoder.Frames.Add(BitmapFrame.Create(page));
            encoder.Save(stream);
        }

        #endregion
    }
}
