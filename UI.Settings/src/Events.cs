/*
 * Declares Prism publish-subscribe event types whose generic argument sets the payload.
 * CADSettings publishes ApplicationOptionChanged with a null payload.
 */
using Prism.Events;
using UI.Interfaces.InstrumentInterfaces;

namespace UI.Settings
{
    public class FennoVanConnect : PubSubEvent<bool> { }

    public class ColorThemeSet : PubSubEvent<ColorTheme> { }
    public class ColorThemeChangeComplete : PubSubEvent<object> { }

    public class SetAppStateMode : PubSubEvent<RibbonModes> { }
    public class ApplicationOptionChanged : PubSubEvent<object> { }

    public class AutosaveOptionChanged : PubSubEvent<object> { }

    public class ComponentModeToggled : PubSubEvent<object> { }
}
