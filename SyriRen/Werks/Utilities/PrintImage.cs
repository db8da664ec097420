/*
 * Prints one bitmap on a single page from a background thread after the user confirms a print
 * dialog. PromptToPrintImage shows the dialog on the caller's thread. It then passes the chosen
 * PrinterSettings and the bitmap to a PrintCurrentImageWorker, whose constructor copies and scales
 * the image before the thread starts. The thread runs a PrintDocument whose PrintPage handler
 * draws that prepared image once.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SyriRen.Werks.Utilities
{
    internal class PrintImage
    {
        private PrintImage()
        {
        }

        private class PrintCurrentImageWorker
        {
            private PrinterSettings m_printerSettings;
            private Bitmap m_bitmapToPrint;
            public PrintCurrentImageWorker(PrinterSettings printerSettings, Bitmap bitmapToPrint)
            {
                m_printerSettings = printerSettings;
                // Cloned so the worker owns its own copy, which leaves the caller free to change
                // or dispose its bitmap while the background thread prints.
                m_bitmapToPrint = (Bitmap)bitmapToPrint.Clone();
                // Scale the image to fit the printed page
                System.Drawing.Rectangle pageBounds = m_printerSettings.DefaultPageSettings.Bounds;
                // Bounds are in hundredths of an inch; removing the margins leaves the area that
                // OriginAtMargins later makes the drawing origin.
                pageBounds.Height -= m_printerSettings.DefaultPageSettings.Margins.Bottom + m_printerSettings.DefaultPageSettings.Margins.Top;
                pageBounds.Width -= m_printerSettings.DefaultPageSettings.Margins.Right + m_printerSettings.DefaultPageSettings.Margins.Left;
                // In portrait the sides are swapped so the image is scaled to the page's long side
                // and then turned 90 degrees. Example: an 850x1100 page with 100 margins gives
                // 650x900, swapped to 900x650; a 1000x500 image (ratio 2) is resized to 900x450
                // and rotated to 450x900.
                if(!m_printerSettings.DefaultPageSettings.Landscape)
                {
                    int tempInt = pageBounds.Height;
                    pageBounds.Height = pageBounds.Width;
                    pageBounds.Width = tempInt;
                }
                double imageRatio = m_bitmapToPrint.Width / (double)m_bitmapToPrint.Height;
                m_bitmapToPrint = Wasatch.CMeldeToDxCam.ResizeImage(m_bitmapToPrint, pageBounds.Width, (int)Math.Floor(pageBounds.Width / imageRatio));
                if (!m_printerSettings.DefaultPageSettings.Landscape)
                {
                    m_bitmapToPrint.RotateFlip(RotateFlipType.Rotate90FlipNone);
                }
            }
            public void PromptToPrintImage_NewThread()
            {
                try
                {
                    // Print runs synchronously on this thread, so the handlers only need to be
                    // attached for this one call and are detached before disposal.
                    using(PrintDocument printDocument = new PrintDocument())
                    {
                        printDocument.PrinterSettings = m_printerSettings;
                        printDocument.DocumentName = "Calbelia Alert Video Frame";
                        printDocument.OriginAtMargins = true;
                        printDocument.PrintPage += new PrintPageEventHandler(OnPrintPage);
                        printDocument.EndPrint += new PrintEventHandler(OnEndPrint);
                        printDocument.Print();
                        printDocument.PrintPage -= new PrintPageEventHandler(OnPrintPage);
                        printDocument.EndPrint -= new PrintEventHandler(OnEndPrint);
                    }
                    m_bitmapToPrint.Dispose();
                }
                catch(Exception e)
                {
                    // Failures are caught here because an unhandled exception on this thread would
                    // end the process.
                    G.MsgToEventLog(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Exception in PromptToPrintImage_NewThread, {0}", new object[] {e}), false);
                    G.MainForm.ShowModalMessageBox(string.Format(System.Globalization.CultureInfo.CurrentCulture, 
                        "Print Current Frame operation failed: {0}", new object[] {e.Message }), null, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                }
            }
            private void OnPrintPage(object sender, PrintPageEventArgs ev)
            {
                // With OriginAtMargins set, (0,0) is the top-left corner of the margin area. The
                // image was already scaled, so no target rectangle is given.
                ev.Graphics.DrawImageUnscaled(m_bitmapToPrint, new Point(0, 0));
                ev.HasMorePages = false;
                ev.Cancel = false;
            }
            private void OnEndPrint(object sender, PrintEventArgs ev)
            {
                ev.Cancel = false;
            }
        }

        public static void PromptToPrintImage(Control dialogOwner, Bitmap bitmap)
        {
            PrinterSettings printerSettings = new PrinterSettings();
            PrintDialog printDlg = new PrintDialog();
            printDlg.PrinterSettings = printerSettings;
            DialogResult dr = printDlg.ShowDialog(dialogOwner);
            // Any result other than Cancel proceeds. The dialog wrote the user's choices into
            // printerSettings, and the worker receives that same instance.
            if (dr != DialogResult.Cancel)
            {
                PrintCurrentImageWorker printCurrentImageWorker = new PrintCurrentImageWorker(printerSettings, bitmap);
                var promptToPrintImageThread = new Thread(printCurrentImageWorker.PromptToPrintImage_NewThread);
                // A background thread so that a print still running does not keep the application
                // alive on exit.
                promptToPrintImageThread.IsBackground = true;
                promptToPrintImageThread.Name = "PromptToPrintImage_NewThread";
                lock (G.Lock_ThreadCreation)
                {
                    promptToPrintImageThread.Start();
                }
            }
        }
    }
}
