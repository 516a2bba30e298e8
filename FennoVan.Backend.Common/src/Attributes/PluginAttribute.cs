/*
 * Attribute that tags a plugin with an identifier, a display name and an interface type, all fixed
 * at construction and read-only afterwards.
 */
using System;
namespace FennoVan.Backend.Common.Attributes
{
    public class PluginAttribute: Attribute
    {
        public PluginAttribute(string id, string displayName, Type pluginInterface)
        {
            Id = id;
            DisplayName = displayName;
            PluginInterface = pluginInterface;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public Type PluginInterface { get; }
    }
}
