/*
 * Writes a one-page A4 PDF booking receipt for a card sale into a SystemCard-Belege folder under
 * the user's documents. Callers set CardNumber and CurrentCustomer before calling CreateReceipt,
 * which also reads the tenant name and app reference through the navigation controller. When a
 * card number is set, the receipt gets card details and an EAN-13 barcode from CreateEan.
 * CreateEan renders that barcode to a PNG under C:\Datenbank, choosing the file through
 * GenerateFileName and CreateFolderIfNotExists. ReceiptName keeps the last generated path whatever
 * the user answered.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Ardalis.SmartEnum;
using BarcodeLibrary.Codes;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using SystemCard.Base.Enumerations;
using SystemCard.Base.Interfaces;
using Image = System.Drawing.Image;
using PageSize = PdfSharp.PageSize;

namespace SellingCards.Belege
{
    public class ReceiptHelper
    {
        private readonly INavigationController _navigationController;
        private readonly IDataService _dataService;
        /// <summary>
        /// Optional: when blank, both the file-name prefix and the whole card block are left out.
        /// Wherever it is used it is padded to eight characters, so "1234" becomes "00001234".
        /// </summary>
        public string CardNumber { get; set; }
        /// <summary>
        /// Read only when CardNumber is non-blank, to build the name line, so it must be set in
        /// that case.
        /// </summary>
        public ICustomer CurrentCustomer { get; set; }

        public string ReceiptName { get; private set; }

        public ReceiptHelper(INavigationController navigationController, IDataService dataService)
        {
            _navigationController = navigationController;
            _dataService = dataService;
        }

        /// <summary>
        /// Returns the saved PDF's path when the user answers Yes, and an empty string otherwise or
        /// when the folder cannot be created.
        /// </summary>
        public string CreateReceipt(decimal amount, string pin)
        {
            // The question is asked first, but the PDF is written whenever its folder exists; the
            // answer only decides whether the path is returned.
            var result = _navigationController.ShowMessageBox("Wollen Sie einen Beleg drucken?", "", MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + Path.DirectorySeparatorChar + "SystemCard-Belege";
            if (!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch (Exception e)
                {
                    MessageBox.Show("Das Verzeichnis " + folderPath +
                                    " zur Speicherung der PDF-Belege lies sich nicht anlegen!");
                    // Leaves before any PDF is written; the earlier Yes/No answer no longer
                    // matters.
                    return string.Empty;
                }
            }

            var path = new StringBuilder();
            path.Append(folderPath + Path.DirectorySeparatorChar);
            if (!string.IsNullOrWhiteSpace(CardNumber))
            {
                // Card "1234" gives the prefix "00001234-", eight digits plus a hyphen, which
                // ShowBelegeViewModel later reads back by position.
                path.Append(CardNumber.PadLeft(8, '0'));
                path.Append("-");
            }
            // Hyphens stand in for the time colons, which Windows does not allow in file names.
            // With seconds as the finest unit, two receipts for the same card in the same second
            // get the same name.
            path.Append($"{DateTime.Now:yyyy-MM-dd HH-mm-ss}.PDF");
            var pathName = path.ToString();
            ReceiptName = pathName;
            // Create a new PDF document
            var document = new PdfDocument();

            // Create an empty page
            var page = document.AddPage();
            page.Size = PageSize.A4;
            page.Orientation = PageOrientation.Portrait;

            // Get an XGraphics object for drawing
            var gfx = XGraphics.FromPdfPage(page);

            var formatCenter = new XStringFormat {Alignment = XStringAlignment.Center};
            var formatLeft = new XStringFormat {Alignment = XStringAlignment.Near};
            var formatRight = new XStringFormat {Alignment = XStringAlignment.Far};

            // Content area: 90 points from the left edge, 30 from the right, top and bottom.
            var xrec = new XRect(90, 30, (double) page.Width - 120, (double) page.Height - 60);
            // yPos is the running vertical position: 30, then 45, then 95 before the card block.
            int yPos = (int) xrec.Y;

            // Registers the code-page encodings with .NET before any text is drawn.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            gfx.DrawString($"Buchungsbeleg {DateTime.Now.Date:dd.MM.yyyy}", new XFont("Arial", 14), XBrushes.Black, xrec, formatLeft);
            yPos += 15;
            var xrec1 = new XRect(xrec.X, xrec.Y + 30, xrec.Width, xrec.Height);
            // The relative path is resolved against the working directory. The image is drawn at
            // half its pixel size, 350 points right of the left margin, level with the heading.
            var img = XImage.FromFile("FenroLin.jpg");
            var rec = new XRect(new XPoint(xrec.X + 350, xrec.Y), new XSize(img.Width / 2, img.Height / 2));
            gfx.DrawImage(img, rec);
            img.Dispose();
            gfx.DrawString(_navigationController.Mandant.Name, new XFont("Arial", 14), XBrushes.Black, xrec1, formatLeft);
            yPos += 50;

            var ean = string.Empty;

            // Font encoding must be FontEncoding.Unicode when rendering Unicode text.
            var fontOpt = new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.Always);

            if (!string.IsNullOrWhiteSpace(CardNumber))
            {
                gfx.DrawString("Karten-Nr.: " + CardNumber.PadLeft(8, '0'), new XFont("Arial", 12), XBrushes.Black, xrec.X, yPos, formatLeft);
                yPos += 35;
                // Trimming removes a trailing ", " when FirstName is empty, so "Name: X, " becomes
                // "Name: X".
                gfx.DrawString(("Name: " + CurrentCustomer.LastName + ", " + CurrentCustomer.FirstName).TrimEnd(new[]
                        {' ', ','}),
                    new XFont("Arial", 12), XBrushes.Black, xrec.X, yPos, formatLeft);
                yPos += 35;
                // Substring(0, 4) needs an app reference of at least four characters, otherwise it
                // throws. The padded card number is printed as two groups of four, followed by the
                // PIN.
                gfx.DrawString(("App-Id: " + _navigationController.Mandant.Acceptance.GetAppReference(_dataService).Substring(0, 4)).TrimEnd(new[]
                        {' ', ','}) +
                               "   " + CardNumber.PadLeft(8, '0').Substring(0, 4) + "  " + CardNumber.PadLeft(8, '0').Substring(4, 4) + "   PIN:   " +
                               pin, new XFont("Arial", 12), XBrushes.Black, xrec.X, yPos, formatLeft);
                yPos += 35;
                // The validity date is today plus one year.
                gfx.DrawString($"Gültig bis: {DateTime.Now.Date.AddYears(1):dd.MM.yyyy}", new XFont("Arial", 12), XBrushes.Black, xrec.X,
                    yPos, formatLeft);

                // With app reference "1234" and card "00001234", this gives " 1234 00001234 ".
                // Without the spaces that is the 12-digit "123400001234" passed to CreateEan.
                ean = $" {_navigationController.Mandant.Acceptance.GetAppReference(_dataService)[..4]} {CardNumber.PadLeft(8, '0')[..4]}{CardNumber.PadLeft(8, '0').Substring(4, 4)} ";


                string productCode;
                var strPath = CreateEan(ean.Replace(" ", ""), out productCode);
                // The check digit is appended only to ean, which is not drawn afterwards.
                ean += productCode;
                var barcodeImage = XImage.FromFile(strPath);
                var font = new XFont("Arial", 12, XFontStyleEx.Regular, fontOpt);
                // The barcode's left edge is 185 points in, minus the width of "Anzahl". Its top
                // is 32 below the validity line (yPos - 13 + 45), and it is drawn at 84 by 26
                // points.
                var recPosition = new XRect(new XPoint(xrec.X + 185 - gfx.MeasureString("Anzahl", font).Width, yPos - 13 + 45),
                    new XSize(84, 26));
                gfx.DrawImage(barcodeImage, recPosition);
                barcodeImage.Dispose();
            }

            // The next line lands at 260 with a card block and at 155 without one.
            yPos += 60;

            gfx.DrawString("Kartenpreis in €: ", new XFont("Arial", 12), XBrushes.Black, xrec.X, yPos, formatLeft);
            gfx.DrawString(amount.ToString("#,##0.00"), new XFont("Arial", 12), XBrushes.Black, xrec.X + xrec.Width, yPos,
                formatRight);
            yPos += 30;
            gfx.DrawLine(new XPen(XColors.Black, 2.0), xrec.X, yPos, xrec.X + xrec.Width, yPos);
            yPos += 20;
            gfx.DrawString("Zahlbetrag in € inkl. Umsatzsteuer 19%: ", new XFont("Arial", 12), XBrushes.Black, xrec.X, yPos,
                formatLeft);
            gfx.DrawString(amount.ToString("#,##0.00"), new XFont("Arial", 12), XBrushes.Black, xrec.X + xrec.Width, yPos,
                formatRight);
            // Save the document...
            document.Save(pathName);
            // The file was already saved above, so a No answer still leaves the PDF on disk.
            return result == MessageBoxResult.Yes ? pathName :  string.Empty;
        }

        /// <summary>
        /// Splits the 12 digits 2/5/5 into the barcode's country, manufacturer and product parts:
        /// "123400001234" becomes "12", "34000", "01234". Returns the PNG path and hands back the
        /// library's check digit through pz.
        /// </summary>
        private string CreateEan(string eanCode, out string pz)
        {
            pz = string.Empty;
            var barCode = new Ean13(eanCode.Substring(0,2), eanCode.Substring(2, 5), eanCode.Substring(7, 5))
                {Scale = 0.8f};
            var bitmap = barCode.CreateBitmap(System.Windows.Threading.Dispatcher.CurrentDispatcher.Thread);
            pz = barCode.ChecksumDigit;
            // The 13-digit code, check digit included, becomes the image file name.
            var fileName = barCode.CountryCode + barCode.ManufacturerCode + barCode.ProductCode + barCode.ChecksumDigit;
            // Zuerst Verzeichnisse anlegen
            CreateFolderIfNotExists("C:\\Datenbank\\Temp2");
            CreateFolderIfNotExists("C:\\Datenbank\\Temp1");

            // Dateinamen generieren
            string imagePath = GenerateFileName(fileName);

            var bitmapImage = new BitmapImage();
            if (!File.Exists(imagePath))
            {
                using (var stream = new FileStream(imagePath, FileMode.OpenOrCreate))
                {


                    bitmap.Save(stream, ImageFormat.Png);
                    stream.Position = 0;
                    bitmapImage.BeginInit();
                    stream.Seek(0, SeekOrigin.Begin);
                    bitmapImage.StreamSource = stream;
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                    stream.Close();
                }
            }

            bitmap.Dispose();
            return imagePath;
        }

        /// <summary>
        /// Prefers Temp1 and uses Temp2 only when a file with the same name already exists in
        /// Temp1.
        /// </summary>
        private static string GenerateFileName(string t)
        {
            string fileName = "C:\\Datenbank\\Temp1\\" + t + ".png";
            if (File.Exists(fileName)) fileName = "C:\\Datenbank\\Temp2\\" + t + ".png";
            return fileName;
        }

        private static void CreateFolderIfNotExists(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }

    }
}
