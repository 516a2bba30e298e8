/*
 * Exception types that carry the thing, parent or toy involved in a structural error, so a handler
 * can see what caused it without parsing text.
 */
using System;

namespace GARSALIA.Data.Framework
{
    public class CircularDependencyException: Exception
    {
        /// <summary>
        /// The thing where the dependency cycle was found.
        /// </summary>
        public Thing CircularThing;
    }

    public class DuplicateToySibling: Exception
    {
        public Thing Parent;
        public Toy Toy;
    }

    public class AncestorMovedToDescendent: Exception
    {
        /// <summary>
        /// Target that would have become a descendant of the thing being moved.
        /// </summary>
        public Thing destination;
    }

    public class PrescribedChildMoved: Exception
    {
    }
}
