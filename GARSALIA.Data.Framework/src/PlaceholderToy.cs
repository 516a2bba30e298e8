/*
 * A serializable Toy subtype that only adds a public originalToyPath string.
 */
using System;

namespace GARSALIA.Data.Framework
{
    [Serializable]
    public class PlaceholderToy : Toy
    {
        public string originalToyPath;

        public PlaceholderToy() { }
    }
}
