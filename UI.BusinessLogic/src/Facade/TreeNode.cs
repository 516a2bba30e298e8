/*
 * The base view-model for a node in a data tree. It holds lazily created observable children plus
 * expansion and cut state, and leaves selection, reference, descriptor and visibility to
 * subclasses. Only the expansion flag takes part in serialization: GetObjectData writes it and the
 * serialization constructor reads it back, both under the "IsExpanded" key. Expansion notifies on
 * the UI thread and only on a real change, while InCut notifies on every set.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Settings;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace UI.BusinessLogic.Facade
{
    [Serializable]
    public abstract class TreeNode : GarsaliaLightVmBase, IDataTreeNode, ISerializable
    {        
        /// <summary>
        /// Only IsExpanded is restored here. Children stay null until first read, and _inCut stays
        /// false.
        /// </summary>
        protected TreeNode(SerializationInfo info, StreamingContext context)
        {
            info.GetValue("IsExpanded", out _isExpanded);
        }

        /// <summary>
        /// Overrides should call this base so the "IsExpanded" entry the constructor expects is
        /// still written.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IsExpanded", IsExpanded);
        }

        protected TreeNode() 
        {
        }

        public virtual bool IsExpandable
        {
            get { return true; }
        }

        private bool _isExpanded;
        private bool _inCut;

        private SafeObservableCollection<IDataTreeNode> _children;
        public IList<IDataTreeNode> Children
        {
            // Created on first read with NeverOnUiThread = false, so a read never returns null.
            get => _children ?? (_children = new SafeObservableCollection<IDataTreeNode> { NeverOnUiThread = false });
            set
            {
                // A SafeObservableCollection is kept as is. Any other list is copied into a new
                // collection, so later changes to the passed list do not show here.
                var childrenToSet = value as SafeObservableCollection<IDataTreeNode> ?? new SafeObservableCollection<IDataTreeNode>(value) { NeverOnUiThread = false };

                _children = childrenToSet;

                RaisePropertyChanged(nameof(Children));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;

            set
            {
                // Early exit if the value to be set is the same as we already have.  This prevents spamming the UI

                if (_isExpanded == value)
                {
                    return;
                }

                _isExpanded = value;

                // Unlike InCut, this change is raised on the UI thread.
                RaisePropertyChangedOnUiThread();
            }
        }

        /// <summary>
        /// Each read returns a new command that does nothing. It is virtual so subclasses can
        /// supply a handler.
        /// </summary>
        public virtual System.Windows.Input.ICommand OnEyeballClicked => new Prism.Commands.DelegateCommand<object>(arg => { });

        public bool InCut
        {
            get => _inCut;

            set
            {
                // There is no equality check, so every set raises PropertyChanged, even with the
                // same value.
                _inCut = value;

                RaisePropertyChanged();
            }
        }

        public abstract bool IsSelected { get; }

        public abstract bool IsReference { get; set; }

        public abstract ITreeNodeDescriptor Descriptor { get; }

        //Hide / Show an item from the Scene Tree.
        public abstract bool IsVisible { get; }
        public virtual bool IsContext
        {
            get { return false; }
        }

        /// <summary>
        /// A get-only auto-property, null unless a subclass overrides it.
        /// </summary>
        public virtual string MasterPathToRoot { get; }
    }
}
