/*
 * Applies the color theme by merging one of three XAML color dictionaries into the application
 * resources, and exposes 3D graphics colors read from whichever dictionary is merged. All state is
 * static. The static constructor loads the saved theme, applies it and subscribes to
 * ColorThemeSet. Each later theme change then runs on the UI thread: it applies the dictionaries,
 * updates the graphics translators and publishes ColorThemeChangeComplete. Instances only read
 * that static state.
 */
using System;
using System.Drawing;
using Prism.Events;
using UI.Graphics3D.GraphicsTranslators;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using UI.Injection;
using UI.Settings;
using UI.Settings.Base;

namespace UI.WpfCore
{
    [System.Composition.Export(typeof(IColorThemeManager)), System.Composition.Shared]
    public class ColorThemeManager : IColorThemeManager
    {
        /// <summary>
        /// Static field initializers run before the static constructor, so the IoC container must
        /// be ready before this type is first touched.
        /// </summary>
        private static readonly IColorService _colorHelper = IoC.GetInstance<IColorService>();

        static ColorThemeManager()
        {
            CurrentTheme = OverwriteSettingsProfile<ApplicationSettings>.Instance.ColorTheme;
            // The final true keeps a strong reference to this lambda, which nothing else holds, so
            // the event aggregator does not drop the subscription.
            IoC.Current.Container.GetInstance<IEventAggregator>().GetEvent<ColorThemeSet>().Subscribe(newColor =>
                                                                                                          {
                                                                                                              // ColorThemeChangeComplete is published only after
                                                                                                              // the dictionaries and graphics translators are
                                                                                                              // updated, so its handlers see the new theme.
                                                                                                              CurrentTheme = newColor;
                                                                                                              SetColorTheme();
                                                                                                              IoC.Current.Container.GetInstance<IEventAggregator>()
                                                                                                                 .GetEvent<ColorThemeChangeComplete>().Publish(null);
                                                                                                          }, ThreadOption.UIThread, true);
            SetColorTheme();
        }

        /// <summary>
        /// Assigning this directly applies nothing. Only the ColorThemeSet handler and the static
        /// constructor call SetColorTheme.
        /// </summary>
        public static ColorTheme CurrentTheme { get; set; }

        public ColorTheme Current => CurrentTheme;

        /// <summary>
        /// Each color is looked up at call time, so it follows the currently merged theme.
        /// FindResource throws if the key is missing, and the cast requires a media Color, which is
        /// then converted to a System.Drawing color.
        /// </summary>
        public Color Graphics3DBackgroundColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DBackgroundColor"));

        public Color Graphics3DBackgroundColorForPrinting => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DBackgroundColorForPrinting"));

        public Color Graphics3DEdgeColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DEdgeColor"));

        public Color Graphics3DEdgeColorForPrinting => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DEdgeColorForPrinting"));

        public Color Graphics3DHighlightColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DHighlightColor"));

        public Color Graphics3DHighlectColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DHighlectColor"));

        public Color Graphics3DSelectColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DSelectColor"));

        public Color Graphics3DSelectColorForPrinting => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DSelectColorForPrinting"));

        public Color Graphics3DSelectionBoxOutlineColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DSelectionBoxOutlineColor"));

        public Color Graphics3DSelectionBoxFillColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DSelectionBoxFillColor"));

        public Color Graphics3DPMITextColor => _colorHelper.FromMediaColor((System.Windows.Media.Color)System.Windows.Application.Current.FindResource("Graphics3DPMITextColor"));
        /// <summary>
        /// Created once and reused, so the Remove calls below find the same instances that were
        /// added earlier.
        /// </summary>
        private static readonly System.Windows.ResourceDictionary darkTheme = new System.Windows.ResourceDictionary { Source = new Uri("/UI.WpfCore;component/UIElements/Colors/DarkThemeColors.xaml", UriKind.Relative) };
        private static readonly System.Windows.ResourceDictionary lightTheme = new System.Windows.ResourceDictionary { Source = new Uri("/UI.WpfCore;component/UIElements/Colors/LightThemeColors.xaml", UriKind.Relative) };
        private static readonly System.Windows.ResourceDictionary nineteenNinety = new System.Windows.ResourceDictionary() { Source = new Uri("/UI.WpfCore;component/UIElements/Colors/1990ThemeColors.xaml", UriKind.Relative) };

        private static void SetColorTheme()
        {
            switch (CurrentTheme)
            {
                //Dark
                case ColorTheme.Dark:
                    // Removing the other two leaves only the chosen theme's dictionary among these
                    // three.
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(lightTheme);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(nineteenNinety);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(darkTheme);
                    break;
                //Light
                case ColorTheme.Light:
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(darkTheme);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(nineteenNinety);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(lightTheme);
                    break;
                //1990
                case ColorTheme.NineteenNinetyTheme:
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(darkTheme);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Remove(lightTheme);
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(nineteenNinety);
                    break;
                default:
                    // A theme not listed changes no dictionary. It only stores Dark in the
                    // settings profile, and CurrentTheme keeps its value.
                    OverwriteSettingsProfile<ApplicationSettings>.Instance.ColorTheme = ColorTheme.Dark;
                    break;
            }

            // Runs in every case, default included, after the dictionaries have changed.
            GraphicsTranslatorSetBase.UpdateColorsForNewTheme();
        }
    }
}
