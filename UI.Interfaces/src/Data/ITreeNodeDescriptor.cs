using System;
using System.Collections.Generic;
using System.Windows.Input;

using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data
{
    /// <summary>
    /// This describes the property we require when the user right-clicks on a TreeNode.
    /// </summary>
    public interface ITreeNodeDescriptor : IDisposable, IRefreshable
    {
        /// <summary>
        /// Gets the path to the icon displayed next to this 
        /// Toy's name in GarsaliaTreeView.
        /// </summary>
        string IconResource { get; }

        /// <summary>
        /// Gets the name of this IToyViewMode.
        /// </summary>
        ITextValue Name { get; }

        /// <summary>
        /// Gets or sets if this item should be rendered.
        /// </summary>
        VisibilityState VisibilityState { get; set; }

        /// <summary>
        /// Gets or sets if this item may be selected when.
        /// starting a comparison.
        /// </summary>
        bool IsSelectable { get;  set; }

        /// <summary>
        /// Gets or sets flag indicating if this item should indicate 
        /// it is computing.
        /// </summary>
        bool IsComputing { get; set; }

        /// <summary>
        /// Gets the tooltip text of the IsComputing icon.
        /// </summary>
        string AdornmentToolTip { get; }

        /// <summary>
        /// Gets the IsComputing icon path.
        /// </summary>
        string AdornmentIconResource { get; }

        /// <summary>
        /// Gets the command called when adorner graphic is clicked.
        /// </summary>
        ICommand OnAdornmentClick { get; }

        /// <summary>
        /// Gets a flag indicating if the adorner graphic has enabled clicking.
        /// </summary>
        bool IsAdormentClickEnabled { get; }

        /// <summary>
        /// Gets a flag indicating if the underlying reason for the viewmodel's
        /// existance is still valid.  Currently, this flag applies only for the
        /// CADModel type.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Gets a flag indicating if any new value changes to the passed item
        /// will be processed and result in metrology outputs.
        /// </summary>
        bool IsFrozen { get; }

        /// <summary>
        /// Returns a list of actions that make sense for this pane, for the
        /// given selection state and packet state.
        /// </summary>
        /// <returns>A list of actions suitable for a menu</returns>
        List<IUserAction> GetMenuItems();
    }
}
