/*
 * Holds a node list and a cost-ordered set of undirected edges, and registers each edge at both of
 * its end nodes. Edges taken by GetMinimumCostEdge are remembered in a retrieved set.
 * ResetMinimumCostEdges puts them back into the ordered set without clearing the retrieved set.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math.Collections;

namespace LanreFen.FennoVan.Core.Math.Graph
{
    public class Graph<T>
    {
        private readonly List<GraphNode<T>>     _allNodes;
        private readonly IPrioritySet<GraphEdge<T>> _edgePrioritySet;
        private readonly HashSet<GraphEdge<T>>  _edgeRetrievedSet;

        public Graph()
        {
            _allNodes = new List<GraphNode<T>>();
            _edgePrioritySet = new QuickPrioritySet<GraphEdge<T>>();
            _edgeRetrievedSet = new HashSet<GraphEdge<T>>();
        }

        public void AddNode(GraphNode<T> node)
        {
            _allNodes.Add(node);
        }

        public bool AddUndirectedEdge(GraphEdge<T> edge)
        {
            // The non-short-circuit & runs all three adds even when one fails; the result is true
            // only if every add reports success.
            return edge.FirstGraphNode.AddNeighbor(edge) & edge.SecondGraphNode.AddNeighbor(edge) & _edgePrioritySet.Add(edge);
        }
        
        public void RemoveUndirectedEdge(GraphEdge<T> edge)
        {
            edge.FirstGraphNode.RemoveNeighbor(edge);
            edge.SecondGraphNode.RemoveNeighbor(edge);
            _edgePrioritySet.Remove(edge);
            // Removing the edge from the retrieved set as well means a later reset does not
            // restore it.
            _edgeRetrievedSet.Remove(edge);
        }

        public bool Remove(GraphNode<T> nodeToRemove)
        {
            // This removes the node from the list only; its edges must be detached separately, as
            // CollapseNeighbors does first.
            return _allNodes.Remove(nodeToRemove);
        }

        public List<GraphNode<T>> GetAllNodes()
        {
            return _allNodes;
        }

        public bool GetMinimumCostEdge(out GraphEdge<T> edge)
        {
            edge = _edgePrioritySet.GetAndRemoveMinimumValue();

            // A null result is taken to mean that no edges remain.
            if (edge == null)
            {
                return false;
            }

            _edgeRetrievedSet.Add(edge);
            return true;
        }

        public void ResetMinimumCostEdges()
        {
            foreach (var edge in _edgeRetrievedSet)
            {
                _edgePrioritySet.Add(edge);
            }
        }

        public bool NoEdges()
        {
            // Edges that were retrieved and not yet removed still count, so NoEdges stays false
            // until they are removed.
            return _edgePrioritySet.Count() == 0 && _edgeRetrievedSet.Count == 0;
        }
    }
}
