/*
 * The shape of a captured selection: tree nodes and component selections, with cloud point, vector
 * and CAD component subsets as separate lists.
 */
using System.Collections.Generic;

namespace UI.Interfaces.Data {
    public interface ISelectionHolder {
        List<IDataTreeNode> SelectedTreeNodes { get; }
        List<IComponentSelection> SelectedComponents { get; }
        List<ICloudSelection> SelectedCloudPoints { get; }
        List<IVectorSelection> SelectedVectors { get; }
        List<ICadComponentSelection> SelectedCadComponents { get; }
    }
}
