using System;
using System.IO;

namespace UI.Interfaces;

/// <summary>
/// An interface that represents resource finding properties inside of the application so we don't
/// have to use genuine Xaml resources.
/// </summary>
public interface IResourceFinder
{
	/// <summary>
	/// Tries to find resource based on an key resource key.
	/// </summary>
	/// <param name="key">Key of the given resource object.</param>
	/// <returns>The given resource.</returns>
	object TryFindResource(string key);

	/// <summary>
	/// Tries to find a resource based on a key and a type constraint.
	/// </summary>
	/// <typeparam name="TResourceType">Type of the expected resource.</typeparam>
	/// <param name="key">Key of the given resource object.</param>
	/// <returns>The given resource of appropriate type.</returns>
	TResourceType TryFindResource<TResourceType>(string key) where TResourceType : class;

	/// <summary>
	/// Get a stream for a resource based on a URI and the UriKind given.
	/// </summary>
	/// <param name="uri">Relative URI of the requested resource.</param>
	/// <returns>A file stream to that resource.</returns>
	Stream GetResourceStream(Uri uri);
}
