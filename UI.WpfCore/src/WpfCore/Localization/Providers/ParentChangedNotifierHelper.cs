using System.Windows;
using System.Windows.Media;

namespace UI.WpfCore.Localization.Providers
{
    /// <summary>
    /// Parent lookup in the visual or the logical tree.
    /// </summary>
    public static class ParentChangedNotifierHelper
    {
        /// <summary>
        /// The visual parent when isVisualTree is set (for Visual and Visual3D elements), else the
        /// logical parent; null when there is none.
        /// </summary>
        public static DependencyObject GetParent(this DependencyObject depObj, bool isVisualTree)
        {
            if (depObj == null)
                return null;
            if (isVisualTree)
                return depObj is Visual || depObj is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(depObj) : null;
            return LogicalTreeHelper.GetParent(depObj);
        }
    }
}
