using System;

namespace UI.Settings.Base
{
    /// <summary>
    /// The class to which this attribute is applied will have only its properties that have the attribute
    /// FilteredSave attribute saved (and the properties of the Save may force recursion into other
    /// classes with FilteredSave attribute properties). (Recursive like.)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class FilteredSaveAttribute : Attribute
    {
    }
}
