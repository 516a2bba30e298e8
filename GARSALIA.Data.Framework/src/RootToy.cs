/*
 * Top-level toy named ROOT that keeps its building, set only at construction.
 */
using System;

namespace GARSALIA.Data.Framework
{
    [Serializable]
    public class RootToy : Toy, IDrillableContainer
	{
		public RootToy(Building bld)
		{
			ParentBuilding = bld;
            this.Name = "ROOT";
		}

		public Building ParentBuilding { get; private set; }
    }
}
