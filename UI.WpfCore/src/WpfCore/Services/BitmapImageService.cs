/*
 * Turns System.Drawing images, raw bytes or file paths into frozen WPF BitmapImage objects, and
 * turns those back into PNG bytes or a size. Each ToBitmapImage overload decodes inside one static
 * IDispatcher, resolved once from IoC in the static constructor. It returns a tuple whose flag is
 * false when decoding threw; in that case the image may be null or an unfinished, unfrozen object.
 * Results are typed as object, so callers without WPF types can hold them and pass them back to
 * ToBytes or GetSize.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using UI.Interfaces.UI;
using UI.Injection;

namespace UI.WpfCore.Services
{
    [System.Composition.Export(typeof(IBitmapImageService))]
    [System.Composition.Shared]
    public class BitmapImageService : IBitmapImageService
    {
        /// <summary>
        /// Resolved when the type is first used, so IoC must be able to supply an IDispatcher
        /// before any member of this class is touched.
        /// </summary>
        private static readonly IDispatcher _dispatcher;
        static BitmapImageService()
        {
            _dispatcher = IoC.GetInstance<IDispatcher>();
        }
        public async Task<(bool Success, object BitmapImage)> ToBitmapImage(Image image)
        {
            BitmapImage bitmapImage = null;
            bool result = true;
            await _dispatcher.BeginInvoke(() =>
            {
                using (var stream = new MemoryStream())
                {
                    try
                    {
                        // Re-encoding to PNG in memory gives WPF a stream it can decode whatever
                        // the source image's format is; the Seek rewinds it so decoding starts at
                        // byte 0.
                        image.Save(stream, ImageFormat.Png);
                        stream.Seek(0, SeekOrigin.Begin);

                        bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad; // necessary to use the stream after it gets disposed 
                        bitmapImage.StreamSource = stream;
                        bitmapImage.EndInit();
                        bitmapImage.Freeze(); // necessary to use the image from another thread
                    }
                    catch (Exception)
                    {
                        // A failure in either saving or decoding only clears the flag; the
                        // exception itself is dropped.
                        result = false;
                    }
                    
                }
            });

            return (result, bitmapImage);
        }

        public async Task<(bool Success, object BitmapImage)> ToBitmapImage(byte[] bytes)
        {
            BitmapImage image = null;
            bool result = true;
            await _dispatcher.BeginInvoke(() =>
            {
                // The stream wraps the caller's array, and because OnLoad decodes fully during
                // EndInit, disposing the stream afterwards leaves the image usable.
                using (var stream = new MemoryStream(bytes)) 
                {
                    try
                    {
                        image = new BitmapImage();
                        image.BeginInit();
                        image.CacheOption = BitmapCacheOption.OnLoad; // necessary to use the stream after it gets disposed
                        image.StreamSource = stream;
                        image.EndInit();
                        image.Freeze(); // necessary to use the image from another thread
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                    
                }
            });

            return (result, image);
        }

        public async Task<(bool Success, object BitmapImage)> ToBitmapImage(string filePath)
        {
            BitmapImage image = null;
            bool result = true;
            await _dispatcher.BeginInvoke(() => 
            {
                try
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad; // necessary to use the stream after it gets disposed
                    // A relative or malformed path makes new Uri throw, which lands in the catch
                    // and returns false.
                    image.UriSource = new Uri(filePath);
                    image.EndInit();
                    image.Freeze(); // necessary to use the image from another thread
                }
                catch (Exception)
                {
                    result = false;
                }
                
            });
            return (result, image);
        }
        
        /// <summary>
        /// Encodes the image as a single-frame PNG; the argument must be a BitmapImage, otherwise
        /// the cast throws InvalidCastException.
        /// </summary>
        public byte[] ToBytes(object bitmapImage)
        {
            byte[] data;

            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapImage)bitmapImage));

            using (var ms = new MemoryStream()) 
            {
                encoder.Save(ms);
                data = ms.ToArray();
            }
            return data;
        }
        public UI.Interfaces.UI.Size GetSize(object bitmapImage)
        {
            // Anything other than a BitmapImage yields a default Size rather than an error; Width
            // and Height are in device-independent units, not pixels.
            if (!(bitmapImage is BitmapImage image))
                return default(UI.Interfaces.UI.Size);

            return new UI.Interfaces.UI.Size(image.Width, image.Height);
        }        
    }
}
