/*
 * Records a parent and the position of a cubby within that parent's children.
 */
using System;

namespace GARSALIA.Data.Framework {
	[Serializable]
	public class CubbyPlacement {
		public Thing parent;
		public int   index;
	}
}
