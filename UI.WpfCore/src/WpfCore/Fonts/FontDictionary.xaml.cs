using UI.WpfCore.Base;

namespace UI.WpfCore.Fonts
{
    public partial class FontDictionary : SharedResourceDictionary
    {
    }
}
