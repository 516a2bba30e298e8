/*
 * Computes and stores the merged value of its two node values when the edge is built. Subclasses
 * create new edges of their own type during a collapse.
 */
namespace LanreFen.FennoVan.Core.Math.Graph
{
    public abstract class CollapsibleGraphEdge<T> : GraphEdge<T> where T : IMergeableObject<T>
    {
        public readonly T MergedNode;
        public abstract CollapsibleGraphEdge<T> CreateNewEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode);

        protected CollapsibleGraphEdge(GraphNode<T> firstGraphNode, GraphNode<T> secondGraphNode) : base(firstGraphNode, secondGraphNode)
        {
            MergedNode = firstGraphNode.GetValue().Merge(secondGraphNode.GetValue());
        }
    }
}
