/*
 * Looks up application-level WPF resources by key and opens resource streams by URI. It returns
 * null instead of throwing on a blank key, a missing application or a missing resource.
 */
namespace UI.WpfCore.Services
{
    using System;
    using System.Composition;
    using System.IO;
    using System.Windows;

    using UI.Interfaces;

    [Export(typeof(IResourceFinder))]
    [Shared]
    public class ResourceFinder : IResourceFinder
    {
        /// <inheritdoc />
        public object TryFindResource(string key)
        {
            return string.IsNullOrWhiteSpace(key) ? null : Application.Current?.TryFindResource(key);
        }

        /// <inheritdoc />
        public TResourceType TryFindResource<TResourceType>(string key) where TResourceType : class
        {
            // Also returns null when the found resource is not a TResourceType, because of the as
            // cast.
            return string.IsNullOrWhiteSpace(key) ? null : Application.Current?.TryFindResource(key) as TResourceType;
        }

        /// <inheritdoc />
        public Stream GetResourceStream(Uri uri)
        {
            // Null when Application.GetResourceStream finds nothing for the URI.
            return Application.GetResourceStream(uri)?.Stream;
        }
    }
}
