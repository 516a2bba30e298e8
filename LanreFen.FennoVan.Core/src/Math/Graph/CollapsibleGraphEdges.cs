/*
 * Two collapsible edge types that differ only in ordering: one ranks by the cost increase that
 * merging causes, the other by the merged cost alone. Both recompute costs on every comparison and
 * throw ArgumentException when the argument is not a collapsible edge.
 */
using System;

namespace LanreFen.FennoVan.Core.Math.Graph
{
    public class MinVarianceCostCollapsibleGraphEdge<T> : CollapsibleGraphEdge<T> where T : IMergeableObject<T>
    {
        public MinVarianceCostCollapsibleGraphEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode) : base(firstGraphNode, secondGraphNode)
        {
        }

        public override CollapsibleGraphEdge<T> CreateNewEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode)
        {
            // Returning the same type means that edges rebuilt during a collapse keep this
            // ordering.
            return new MinVarianceCostCollapsibleGraphEdge<T>(firstGraphNode, secondGraphNode);
        }

        public override int CompareTo(object obj)
        {
            var edgeToCompare = obj as CollapsibleGraphEdge<T>;
            if (edgeToCompare == null)
            {
                throw new ArgumentException("Cannot compare graph edges");
            }

            // This is the extra cost of merging over keeping the parts. Parts costing 3 and 4 that
            // merge to 10 give 3, while parts 9 and 9 that merge to 20 give 2, so the second edge
            // sorts first.
            var cost         = MergedNode.GetCost() - (FirstGraphNode.GetValue().GetCost() + SecondGraphNode.GetValue().GetCost());
            var costToEdge = edgeToCompare.MergedNode.GetCost() -
                             (edgeToCompare.FirstGraphNode.GetValue().GetCost() + edgeToCompare.SecondGraphNode.GetValue().GetCost());

            return cost.CompareTo(costToEdge);
        }
    }

    public class MinCostCollapsibleGraphEdge<T> : CollapsibleGraphEdge<T> where T : IMergeableObject<T>
    {
        public MinCostCollapsibleGraphEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode) : base(firstGraphNode, secondGraphNode)
        {
        }

        public override CollapsibleGraphEdge<T> CreateNewEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode)
        {
            return new MinCostCollapsibleGraphEdge<T>(firstGraphNode, secondGraphNode);
        }

        public override int CompareTo(object obj)
        {
            var edgeToCompare = obj as CollapsibleGraphEdge<T>;
            if (edgeToCompare == null)
            {
                throw new ArgumentException("Cannot compare graph edges");
            }

            // For the same two edges, merged costs of 10 and 20 put the first edge first here.
            var cost       = MergedNode.GetCost();
            var costToEdge = edgeToCompare.MergedNode.GetCost();

            return cost.CompareTo(costToEdge);
        }
    }
}
