/*
 * Represents an undirected edge between two graph nodes; equality and hashing ignore endpoint
 * order, and ordering is left to subclasses. GraphNode does not override Equals, so endpoints
 * match by reference.
 */
using System;

namespace LanreFen.FennoVan.Core.Math.Graph
{
    public abstract class GraphEdge<T> : IComparable
    {
        public readonly GraphNode<T> FirstGraphNode;
        public readonly GraphNode<T> SecondGraphNode;

        public abstract int CompareTo(object obj);

        protected GraphEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode)
        {
            FirstGraphNode  = firstGraphNode;
            SecondGraphNode = secondGraphNode;
        }

        /// <summary>
        /// Returns the opposite end, or null when the given node is not on this edge.
        /// </summary>
        public GraphNode<T> GetAdjacent(GraphNode<T> graphNodeToFindAdjacency)
        {
            if (Equals(FirstGraphNode, graphNodeToFindAdjacency))
            {
                return SecondGraphNode;
            }

            return Equals(SecondGraphNode, graphNodeToFindAdjacency) ? FirstGraphNode : null;
        }
        
        public override bool Equals(object obj)
        {
            var edgeToCompare = obj as GraphEdge<T>;
            if (edgeToCompare == null)
            {
                // A null argument or any other type throws ArgumentException instead of returning
                // false.
                throw new ArgumentException("Wrong comparison of graph edges");
            }

            return Equals(edgeToCompare);
        }

        protected bool Equals(GraphEdge<T> graphEdge)
        {
            return Equals(FirstGraphNode, graphEdge.FirstGraphNode) && Equals(SecondGraphNode, graphEdge.SecondGraphNode) ||
                   Equals(FirstGraphNode, graphEdge.SecondGraphNode) && Equals(SecondGraphNode, graphEdge.FirstGraphNode);
        }

        public override int GetHashCode()
        {
            // Multiplication is commutative, so swapping the endpoints keeps the hash; a null
            // endpoint contributes 0 and makes the whole hash 0.
            return (FirstGraphNode != null ? FirstGraphNode.GetHashCode() : 0) * 397 * (SecondGraphNode != null ? SecondGraphNode.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return "First node " + FirstGraphNode + " " + FirstGraphNode.GetHashCode() + "Second node " + SecondGraphNode + " " +
                   SecondGraphNode.GetHashCode();
        }
    }
}
