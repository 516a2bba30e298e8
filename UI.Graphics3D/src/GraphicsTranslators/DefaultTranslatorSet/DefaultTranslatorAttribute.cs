using System;

namespace UI.Graphics3D.GraphicsTranslators.DefaultTranslatorSet
{
    /// <summary>
    /// This attribute is used to mark a translator class so that the Graphics Translator
    /// System uses that class as the default translator set if the use case arises.
    /// </summary>
    public class DefaultTranslatorAttribute : Attribute
    {
    }
}
