/*
 * A callback receiving added and removed tree nodes, the selection source and whether the control
 * key was down.
 */
using System.Collections.Generic;
using UI.Interfaces.Prompting;

namespace UI.Interfaces.Data {
    public interface ISelectionChanged {
        void SelectionChanged(List<IDataTreeNode> addedNodes, List<IDataTreeNode> removedNodes,
                              SelectionSource selectionSource, bool controlKeyDown);
    }
}
