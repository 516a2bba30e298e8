/*
 * Type filters for toy collections. One returns the toys that are a T, the other the cubby-toy
 * pairs whose toy is a T, each as a new list.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Framework
{
	public static class ToyListExtensions
	{
		public static  List<T> GetSpecificToys<T>(this IEnumerable<Toy> toys)
		{
			return toys.OfType<T>().ToList();
		}

		public static List<CubbyToyPair> GetSpecificCubbyToyPairs<T>(this IEnumerable<CubbyToyPair> pairs)
		{
			return pairs.Where(cubbyToyPair=>cubbyToyPair.toy is T).ToList();
		}
	}
}
