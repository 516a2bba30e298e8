/*
 * Marks a class as a setting and records its SettingType. Only classes can carry this attribute.
 */
using System;

namespace UI.Settings
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SettingAttribute : Attribute
    {
        public SettingAttribute(SettingType type)
        {
            Type = type;
        }
        public SettingType Type { get; set; }
    }
}
