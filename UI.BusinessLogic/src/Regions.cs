/*
 * Collects fixed string names as compile-time constants so callers share one spelling of each name
 * instead of repeating string literals.
 */
namespace UI.BusinessLogic
{
    /// <summary>
    /// Has no instance members; the constants are read through the type name.
    /// </summary>
    public class Regions
    {
        public const string Title = "Title";
        public const string RibbonBar = "RibbonBar";
        public const string RibbonButtons = "RibbonButtons";
        public const string Graphics = "Graphics";
        public const string GraphicOverlays = "GraphicOverlays";
        public const string ColorBarOverlay = "ColorBarOverlay";
        public const string HOOPS = "HOOPS";
        public const string Checks = "Checks";
        public const string Drawing = "Drawing";
        public const string LeftPanelTools = "LeftPanelTools";
        public const string InstrumentPanels = "InstrumentPanels";
        public const string DataTree = "DataTree";
        public const string PlayList = "PlayList";
        public const string RunScriptView = "RunScriptView";
        public const string StatusBar = "StatusBar";
        public const string Instruments = "Instruments";
        public const string MeasurementTools = "MeasurementTools";
        /// <summary>
        /// The other constants all have values equal to their field names, but this one's value is
        /// "PopUp", so any code that matches by string must use that value and not the field name.
        /// </summary>
        public const string AppWidePopUp = "PopUp";
        public const string PromptSupport = "PromptSupport";
        public const string FileScreen = "FileScreen";
        public const string TreeNodeProperties = "TreeNodeProperties";
        public const string GraphicsPopup = "GraphicsPopup";
        public const string WizardRegion = "WizardRegion";
        public const string BlockingMessage = "BlockingMessage";
        public const string TreeViewControl = "TreeViewControl";
    }
}
