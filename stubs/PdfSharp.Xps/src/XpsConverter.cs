// Stand-in for PdfSharp.Xps.XpsConverter: converts an XPS package to PDF, each fixed page drawn as an image
// (rendered by WPF at 150 dpi) on a PDF page of the same size.
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace PdfSharp.Xps
{
	public static class XpsConverter
	{
		private const double Dpi = 150;

		/// <summary>
		/// Reads the XPS package from xpsStream and writes the PDF to pdfStream; closePdfStream closes it after writing.
		/// </summary>
		public static void Convert(Stream xpsStream, Stream pdfStream, bool closePdfStream)
		{
			xpsStream.Position = 0;
			Uri packageUri = new Uri("memorystream://" + Guid.NewGuid().ToString("N") + ".xps");
			using (Package package = Package.Open(xpsStream, FileMode.Open, FileAccess.Read))
			{
				PackageStore.AddPackage(packageUri, package);
				try
				{
					using (XpsDocument xps = new XpsDocument(package, CompressionOption.Normal, packageUri.AbsoluteUri))
					using (PdfDocument pdf = new PdfDocument())
					{
						DocumentPaginator paginator = xps.GetFixedDocumentSequence().DocumentPaginator;
						for (int i = 0; i < paginator.PageCount; i++)
						{
							AddPage(pdf, paginator.GetPage(i));
						}
						pdf.Save(pdfStream, closePdfStream);
					}
				}
				finally
				{
					PackageStore.RemovePackage(packageUri);
				}
			}
		}

		private static void AddPage(PdfDocument pdf, DocumentPage documentPage)
		{
			Size size = documentPage.Size;
			RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * Dpi / 96), (int)Math.Ceiling(size.Height * Dpi / 96), Dpi, Dpi, PixelFormats.Pbgra32);
			DrawingVisual background = new DrawingVisual();
			using (DrawingContext context = background.RenderOpen())
			{
				context.DrawRectangle(Brushes.White, null, new Rect(size));
			}
			bitmap.Render(background);
			bitmap.Render(documentPage.Visual);

			PngBitmapEncoder encoder = new PngBitmapEncoder();
			encoder.Frames.Add(BitmapFrame.Create(bitmap));
			MemoryStream png = new MemoryStream();
			encoder.Save(png);
			png.Position = 0;

			PdfPage page = pdf.AddPage();
			page.Width = XUnit.FromPoint(size.Width * 72 / 96);
			page.Height = XUnit.FromPoint(size.Height * 72 / 96);
			using (XGraphics graphics = XGraphics.FromPdfPage(page))
			using (XImage image = XImage.FromStream(png))
			{
				graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
			}
		}
	}
}
