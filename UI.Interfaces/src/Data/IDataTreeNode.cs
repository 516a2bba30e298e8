/*
 * A disposable, selectable tree node with children, expansion state, selection, visibility,
 * reference and context flags, a descriptor, an eyeball click command, cut marking and a master
 * path to the root.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace UI.Interfaces.Data {
    public interface IDataTreeNode : IDisposable, ISelectedItem {
        IList<IDataTreeNode> Children { get; }
        bool IsExpandable { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; }
        bool IsReference { get; set; }
        ITreeNodeDescriptor Descriptor { get; }

        ICommand OnEyeballClicked { get; }

        bool InCut { get; set; }

        /// <summary>
        /// Lets outside code raise property-change notifications on the node by property name.
        /// </summary>
        void RaisePropertyChanged(string propName);


        bool IsVisible { get; }
        bool IsContext { get; }
        string MasterPathToRoot { get; }
    }
}
