/*
 * Declares conversions between System.Drawing images, byte arrays or file paths and toolkit
 * bitmaps held as object. The ToBitmapImage overloads return a Success flag beside the bitmap.
 * ToBytes and GetSize read back from a bitmap.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace UI.Interfaces.UI
{
    /// <summary>Makes toolkit bitmap images from images, bytes or files (UI.WpfCore.Services.BitmapImageService).</summary>
    public interface IBitmapImageService
    {
        Task<(bool Success, object BitmapImage)> ToBitmapImage(Image image);
        Task<(bool Success, object BitmapImage)> ToBitmapImage(byte[] bytes);
        Task<(bool Success, object BitmapImage)> ToBitmapImage(string filePath);
        byte[] ToBytes(object bitmapImage);
        Size GetSize(object bitmapImage);
    }
}
