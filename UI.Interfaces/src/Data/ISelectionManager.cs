/*
 * Keeps the current selection of tree nodes and of components within toys. It exposes that
 * selection as nodes, cubbies, toys and view models, and as a change-notifying collection. Node
 * selection changes are asynchronous and each takes a SelectionSource; select-all and deselect-all
 * default it to Tree. Component selection changes are synchronous. A selection can be captured as
 * an ISelectionHolder and later handed back to SetSelection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.Interfaces.Prompting;

namespace UI.Interfaces.Data {
    public interface ISelectionManager : IDisposable {
        SelectionMode SelectionMode { get; set; }
        INotifyCollectionChanged SelectedItems { get; }
        List<IDataTreeNode> CurrentSelection { get; }
        List<ICubbyViewModel> SelectedCubbyViewModels { get; }
        List<Cubby> SelectedCubbies { get; }
        List<Toy> SelectedToys { get; }
        List<IToyViewModel> SelectedToyViewModels { get; }
        /// <summary>
        /// A settable context node, kept apart from the selection lists.
        /// </summary>
        IDataTreeNode Context { get; set; }
        IEnumerable<TToyType> SelectedToysOfType<TToyType>() where TToyType : Toy;
        bool IsSelected(IDataTreeNode node);
        ISelectionHolder GetCurrentSelectionHolder();
        Task AddToSelection(IDataTreeNode node, SelectionSource selectionSource);
        Task AddToSelection(List<IDataTreeNode> nodes, SelectionSource selectionSource);
        Task RemoveFromSelection(IDataTreeNode node, SelectionSource selectionSource);
        Task RemoveFromSelection(List<IDataTreeNode> nodes, SelectionSource selectionSource);
        /// <summary>
        /// SetSelection has single-node, list and holder overloads; the holder overload takes no
        /// SelectionSource.
        /// </summary>
        Task SetSelection(IDataTreeNode node, SelectionSource selectionSource);
        Task SetSelection(List<IDataTreeNode> nodes, SelectionSource selectionSource);
        Task SetSelection(ISelectionHolder selectionHolder);
        Task DeselectAll(SelectionSource selectionSource = SelectionSource.Tree);
        Task SelectAll(SelectionSource selectionSource = SelectionSource.Tree);
        Task SelectionChanged(List<IDataTreeNode> addedNodes, List<IDataTreeNode> removedNodes,
            SelectionSource selectionSource);

        List<IComponentSelection> CurrentComponentSelection { get; }
        void AddToComponentSelection(List<IComponentSelection> selectedComponents, SelectionSource selectionSource);
        void RemoveFromComponentSelection(List<IComponentSelection> selectedComponents);
        /// <summary>
        /// updateGraphics defaults to true; passing false skips the graphics update in this call.
        /// </summary>
        void ClearComponentSelection(bool updateGraphics = true);
        /// <summary>
        /// Returns the unsigned 64-bit indices selected within one component toy.
        /// </summary>
        List<ulong> GetSelectedIndicies(Toy component);
        void UpdateGraphicsForNewSelection();
        /// <summary>
        /// Selection events carry a parameter, unlike a plain event manager.
        /// </summary>
        EventManagerWithParameter<SelectionEvents> Events { get; }
    }
}
