/*
 * Marker attribute for classes; it carries no data of its own.
 */
using System;

namespace FennoVan.Backend.Model.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AllowNonUniqueNameAttribute : Attribute { }
}
