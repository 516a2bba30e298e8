// Stand-in for System.Windows.Media.Imaging.BitmapImage (WPF) at run time under Mono: a type to bind signatures to.
// No WPF image is ever made under Mono.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }
}
