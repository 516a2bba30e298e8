/*
 * Merges two adjacent graph nodes into one node that holds their merged value, and reconnects each
 * other neighbor to it with a new edge of the same edge type. Old edges are detached before the
 * two old nodes are dropped from the node list.
 */
using System.Linq;

namespace LanreFen.FennoVan.Core.Math
{
    namespace Graph
    {
        public class CollapsibleGraph<T> : Graph<T> where T : IMergeableObject<T>
        {
            public void CollapseNeighbors(CollapsibleGraphEdge<T> edgeToCollapse)
            {
                var mergedNode = new GraphNode<T>(edgeToCollapse.MergedNode);
                AddNode(mergedNode);

                var firstNode  = edgeToCollapse.FirstGraphNode;
                var secondNode = edgeToCollapse.SecondGraphNode;

                // Get all neighbors of the nodes to collapse
                var neighbors = firstNode.GetNeighborsEnumerable().ToList();
                // The first node's edges were copied into a list before any removal, because
                // RemoveUndirectedEdge edits the same neighbor sets being gathered here.
                neighbors.AddRange(secondNode.GetNeighborsEnumerable());

                // Map and remove old edges
                foreach (var edge in neighbors)
                {
                    RemoveUndirectedEdge(edge);
                    if (Equals(edge, edgeToCollapse))
                    {
                        continue;
                    }

                    // An edge touches one of the two nodes, so one lookup finds the far end. A
                    // neighbor linked to both nodes produces two equal new edges, and the node
                    // neighbor HashSets keep only one of them.
                    var notSelfNeighbor = edge.GetAdjacent(firstNode) ?? edge.GetAdjacent(secondNode);
                    var newEdge         = edgeToCollapse.CreateNewEdge(mergedNode, notSelfNeighbor);
                    AddUndirectedEdge(newEdge);
                }
                
                Remove(firstNode);
                Remove(secondNode);
            }
        }
    }
}
