/*
 * Root cubby of a building. It wraps a new RootToy made for the same building and keeps that
 * building, which only the constructor sets.
 */
using System;

namespace GARSALIA.Data.Framework
{
    [Serializable]
	public class RootCubby : Cubby
    {
		private Building parentBuilding;

        public RootCubby(Building bld) : base(new RootToy(bld), 0)
        {
			ParentBuilding = bld;
		}

	    public Building ParentBuilding
	    {
		    get => parentBuilding;
		    private set => parentBuilding = value;
	    }
    }
}
