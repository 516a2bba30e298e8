/*
 * Puts an ImageToy's image on the current report page as a uniformly scaled WPF Image. The GDI+
 * image is converted by writing it as PNG to memory and decoding that into a BitmapImage. View
 * models whose toy is not an ImageToy add nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using ImageSource = System.Windows.Media.ImageSource;
using Stretch = System.Windows.Media.Stretch;
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using GARSALIA.Data.Metrology;

namespace UI.Reporting.Wpf.Reports
{
    public class ImageReport : ReportProvider
    {
        public override void GenerateReportItems()
        {
            if (!(ToyVmToReport.GetToy() is ImageToy imageToy)) { return; }

            System.Drawing.Image theImage = imageToy.TheImage;

            Image wpfImage = new Image();
            wpfImage.Source = GetImageSource(theImage);
            wpfImage.Stretch = Stretch.Uniform;
            ReportGenerator.AddElementToCurrentPage(wpfImage);
        }

        private ImageSource GetImageSource(System.Drawing.Image bmp)
        {
            ImageSource imageSource = null;

            using (var memory = new MemoryStream())
            {
                bmp.Save(memory, ImageFormat.Png);
                // Save leaves the stream at its end, so it is rewound for the decoder to read from
                // the first byte.
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad makes EndInit read the whole stream, so the bitmap stays usable after the
                // using block disposes the MemoryStream.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();

                imageSource = bitmapImage;
            }

            return imageSource;
        }
    }
}
