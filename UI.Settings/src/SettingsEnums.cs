/*
 * Groups the enumerations used by the settings code; all but FileTypes take implicit values
 * counting up from zero, so reordering their members changes the stored numbers.
 */
namespace UI.Settings
{
    public enum SettingType
    {
        Application,
        Instrument
    }
    public enum PageOrientation
    {
        Landscape,
        Portrait
    }
    public enum ListSeparators
    {
        Default,
        SemiColon,
        Comma
    }
    public enum DecimalSeparators
    {
        Default,
        Period,
        Comma,
        Apostrophe
    }
    public enum DigitGroupingSeparators
    {
        Default,
        Space,
        Comma,
        Period,
        Apostrophe
    }
    /// <summary>
    /// Values are explicit and sparse, so casting an unlisted integer such as 1 gives no named
    /// member.
    /// </summary>
    public enum FileTypes
    {        
        EmptyProject = 0,
        TextImport = 50,
        CadImport = 51,
        TestProject = 99,
        MetrologyProject = 100
    }
    public enum DateFormat
    {
        Default,
        American,
        International,
        Japanese
    }
}
