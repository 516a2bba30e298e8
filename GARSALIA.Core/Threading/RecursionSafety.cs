using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>
    /// The path of a recursive walk through a graph: Push on entering a node, Pop on leaving it.
    /// HaveBeenHereBefore tells whether a node is already on the path, i.e. the walk would loop.
    /// Push and Pop must stay paired.
    /// </summary>
    public class RecursionSafety
    {
        private readonly List<object> _path = new List<object>();

        public int Depth => _path.Count;

        public bool HaveBeenHereBefore(object item)
        {
            return _path.Any(p => ReferenceEquals(p, item));
        }

        public void Push(object item)
        {
            _path.Add(item);
        }

        /// <summary>Leaves the node entered last.</summary>
        public void Pop()
        {
            if (_path.Count > 0)
            {
                _path.RemoveAt(_path.Count - 1);
            }
        }

        /// <summary>True when a node of type T lies on the path.</summary>
        public bool PathContainsType<T>()
        {
            return _path.OfType<T>().Any();
        }
    }
}
