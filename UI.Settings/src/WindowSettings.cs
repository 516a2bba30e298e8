/*
 * Holds a window's top, left, width, height and maximized flag as nullable values, each read and
 * written through the base class's Get and Set helpers.
 */
using GARSALIA.Logging;
using UI.Settings.Base;

namespace UI.Settings
{
    public class WindowSettings : SettingsViewModelBase
    {
        public double? Top { get => Get<double?>(); set => Set(value); }
        public double? Left { get => Get<double?>(); set => Set(value); }
        public double? Width { get => Get<double?>(); set => Set(value); }
        public double? Height { get => Get<double?>(); set => Set(value); }
        public bool? IsMaximized { get => Get<bool?>(); set => Set(value); }
    }
}
