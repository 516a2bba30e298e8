/*
 * Result holders for cubby move and copy operations: each records success, any exception and the
 * destination parent, plus move actions, or new cubbies and renamed toys.
 */
using System;
using System.Collections.Generic;

namespace GARSALIA.Data.Framework
{
    public class MoveCubbiesTracker
    {
        public List<Tuple<Cubby, Thing, int, string>> moveActions=
	        new List<Tuple<Cubby, Thing, int, string>>();

        public bool success;
        public Exception exception;
		public Thing destinationParent;
	}

	public class CopyCubbiesTracker
	{
		public List<Cubby> newCubbies = new List<Cubby>();
		public List<Tuple<Toy, string>> renamedToys = new List<Tuple<Toy, string>>(); 

        public bool success;
        public Exception exception;
		public Thing destinationParent;
	}
}
