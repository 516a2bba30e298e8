/*
 * Marker attribute with no members or data; it only tags the classes it is applied to.
 */
using System;

namespace UI.Graphics3D.GraphicsTranslators.CrossSectionViewTranslatorSet
{
    public class CrossSectionViewTranslatorAttribute : Attribute
    {
        public CrossSectionViewTranslatorAttribute()
        {
        }
    }
}
