using System;

namespace FennoVan.Backend.Common.Attributes
{
    /// <summary>
    /// Attribute that designates the plugin static initialization method that will be used by the plugin manager
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public  class PluginRegistrationMethodAttribute : Attribute
    {
    }
}
