/*
 * Pairs a cubby with a toy; the pair matches another only when both members are equal.
 */
using System;

namespace GARSALIA.Data.Framework {
	[Serializable]
	public class CubbyToyPair {
		public Cubby cubby;
		public Toy toy;

		public bool HasNull() {
			return cubby == null || toy == null;
		}

		public bool IsEqual(CubbyToyPair otherPair) {
			return toy == otherPair.toy && cubby == otherPair.cubby;
		}
	}
}
