/*
 * Holds a value and the set of edges incident to the node. Identity is by reference, since Equals
 * and GetHashCode are not overridden.
 */
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Math.Graph
{
    public class GraphNode<T> : IComparable
    {
        private readonly T                          _value;
        /// <summary>
        /// Stores incident edges despite its name; edge equality means an edge added twice counts
        /// once.
        /// </summary>
        private readonly HashSet<GraphEdge<T>>      _neighborNodes;

        public GraphNode(T value)
        {
            _value = value;
            _neighborNodes = new HashSet<GraphEdge<T>>();
        }

        public T GetValue()
        {
            return _value;
        }

        public bool AddNeighbor(GraphEdge<T> edge)
        {
            return _neighborNodes.Add(edge);
        }

        public bool RemoveNeighbor(GraphEdge<T> neighbor)
        {
            return _neighborNodes.Remove(neighbor);
        }

        public IEnumerable<GraphEdge<T>> GetNeighborsEnumerable()
        {
            // Returns the live set, so callers that add or remove edges while walking it must copy
            // it first.
            return _neighborNodes;
        }

        public bool IsIsolated()
        {
            return _neighborNodes.Count == 0;
        }

        public int CompareTo(object obj)
        {
            var nodeToCompare = obj as GraphNode<T>;
            if (nodeToCompare == null)
            {
                throw new ArgumentException("Wrong comparison of graph nodes"); 
            }

            // Orders nodes by default object hash codes, which gives an order unrelated to the
            // stored value.
            return GetHashCode().CompareTo(nodeToCompare.GetHashCode());
        }

        public override string ToString()
        {
            return "Graph node " + _value;
        }
    }
}
