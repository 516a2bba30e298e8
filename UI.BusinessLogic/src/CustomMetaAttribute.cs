/*
 * Assembly-level attribute carrying one free-form string in a public readonly field; the
 * parameterless form stores an empty string.
 */
using System;

namespace UI.BusinessLogic
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class CustomMetaAttribute : Attribute
    {
        public readonly string metaData;
        
        public CustomMetaAttribute() : this(string.Empty)
        {
        }

        public CustomMetaAttribute(string attr)
        {
            metaData = attr;
        }
    }
}
