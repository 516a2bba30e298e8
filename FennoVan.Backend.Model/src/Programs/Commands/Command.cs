/*
 * Abstract base for the commands that make up a program tree. Each command holds execution
 * settings and owns two nested lists of items: Children and Preconditions. The loading constructor
 * copies these from a Core.Data command, and Convert writes them back, sending every nested item
 * through the converter in both directions. Local edits go through Set, SetNoUndo or
 * SetAndSetInvalid. Incoming property messages write the backing fields directly in
 * OnPropertyChanged, so they skip the setter logic. Any change to Children renumbers the lines of
 * the owning Repository and clears IsValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs.Commands;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Commands
{
    [TypeMapping(typeof(FennoVan.Core.Data.Programs.Commands.Command))]
    public abstract class Command : Item
    {
        #region Properties
        /// <summary>
        /// Owned list of commands checked before this one. It is created in both constructors, so
        /// it is never null after construction.
        /// </summary>
        public ObservableCollection Preconditions { get; }
        /// <summary>
        /// Owned list of nested commands. Only a non-leaf command accepts Inside drops into it, and
        /// changes to it trigger renumbering in OnListChanged.
        /// </summary>
        public ObservableCollection Children { get; }

        private bool _keepWhenPlanning;
        /// <summary>
        /// Defaults to true for new commands. The loading constructor overwrites it from the data
        /// item.
        /// </summary>
        private bool _isSynchronous = true;
        private TaskContinuationOption _taskContinuationOption;
        private bool _isEnabled = true;
        private int _lineNumber;
        private bool _hasBreakPoint;
        /// <summary>
        /// Default timeout for a new command. The unit is whatever the data layer and the consumers
        /// of TimeOut use.
        /// </summary>
        private double _timeOut = 30;
        /// <summary>
        /// Starts false and is forced back to false by SetInvalid whenever a setting that matters
        /// for execution changes.
        /// </summary>
        private bool _isValid;
        #endregion

        #region Constructors
        internal Command(IModelManager modelManager) : base(modelManager)
        {
            Children = new ObservableCollection(this, nameof(Children), ModelManager);
            Preconditions = new ObservableCollection(this, nameof(Preconditions), modelManager);
        }

        internal Command(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            Children = new ObservableCollection(this, nameof(Children), ModelManager);
            Preconditions = new ObservableCollection(this, nameof(Preconditions), modelManager);

            // If the source is not a Core.Data command, the fields keep their defaults and both
            // lists stay empty.
            var command = item as Core.Data.Programs.Commands.Command;
            if (command == null)
            {
                return;
            }

            _keepWhenPlanning = command.KeepWhenPlanning;
            _isSynchronous = command.IsSynchronous;
            _taskContinuationOption = command.TaskContinuationOption;
            _isEnabled = command.IsEnabled;
            _lineNumber = command.LineNumber;
            _hasBreakPoint = command.HasBreakPoint;
            _timeOut = command.TimeOut;
            _isValid = command.IsValid;

            // Each nested data item becomes a model Item through converter.Create, and AddOnLoad
            // adds it during loading. The same happens for Preconditions below.
            foreach (var child in command.Children)
            {
                Children.AddOnLoad(converter.Create<Item>(child));
            }

            foreach (var precondition in command.Preconditions)
            {
                Preconditions.AddOnLoad(converter.Create<Item>(precondition));
            }
        }
        #endregion

        #region Properties

        public override string DefaultName => @"Command";

        public bool KeepWhenPlanning
        {
            get => _keepWhenPlanning;
            // Most setters use Set. LineNumber and IsValid use SetNoUndo because both are
            // recomputed by SetLineNumber and SetInvalid rather than edited.
            set => Set(ref _keepWhenPlanning, value);
        }

        public bool IsSynchronous
        {
            get => _isSynchronous;
            // Changing synchronicity invalidates the command, and OnPropertyChanged mirrors this
            // when the change arrives as a message.
            set => SetAndSetInvalid(ref _isSynchronous, value);
        }

        public TaskContinuationOption TaskContinuationOption
        {
            get => _taskContinuationOption;
            set => Set(ref _taskContinuationOption, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => Set(ref _isEnabled, value);
        }

        public int LineNumber
        {
            get => _lineNumber;
            // Written by SetLineNumber on every renumbering of the repository.
            set => SetNoUndo(ref _lineNumber, value);
        }

        public bool HasBreakPoint
        {
            get => _hasBreakPoint;
            set => Set(ref _hasBreakPoint, value);
        }

        public double TimeOut
        {
            get => _timeOut;
            set => Set(ref _timeOut, value);
        }

        public bool IsValid
        {
            get => _isValid;
            set => SetNoUndo(ref _isValid, value);
        }

        /// <summary>
        /// Asks DependencyManager whether the list holding this item has the name of a
        /// Preconditions list.
        /// </summary>
        public bool IsPrecondition => DependencyManager.IsThisListContainingMe(Preconditions.ListName);

        /// <summary>
        /// Leaf by default. Container commands override this to false, which is what allows Inside
        /// drops.
        /// </summary>
        public virtual bool IsLeaf => true;
        #endregion

        #region Methods
        /// <summary>
        /// The whole drop is refused if any dropped item is not a Command, or if Inside is asked of
        /// a leaf. Inside appends to Children. Before and After insert beside this command in the
        /// parent command's Children or, at top level, in Repository.Programs. Example: dropping
        /// [A, B] After C inside loop L gives L.Children = [..., C, A, B, ...].
        /// </summary>
        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            if (dropItems.Any(item => !(item is Command)))
            {
                return;
            }

            var commandsToBeDropped = dropItems.Select(obj => obj as Command).ToList();

            if (dropPosition == DropPosition.Inside && IsLeaf)
            {
                return;
            }

            if (dropPosition == DropPosition.Inside)
            {
                Children.AddRange(commandsToBeDropped);
            }
            else if (FindParent<Command>() is Command parentCommand)
            {
                if (dropPosition == DropPosition.Before)
                {
                    parentCommand.Children.InsertRangeBefore(this, commandsToBeDropped);
                }
                else
                {
                    parentCommand.Children.InsertRangeAfter(this, commandsToBeDropped);
                }
            }
            else
            {
                // Reached only when there is no parent command, so this command sits directly in
                // the repository's Programs list.
                var repository = FindParent<Repository>();
                if (dropPosition == DropPosition.Before)
                {
                    repository.Programs.InsertRangeBefore(this, commandsToBeDropped);
                }
                else
                {
                    repository.Programs.InsertRangeAfter(this, commandsToBeDropped);
                }
            }
            // Runs only for accepted drops, because the early returns above skip it.
            base.Drop(dropItems, dropPosition);
        }

        /// <summary>
        /// Numbers this command, then its child commands, depth first in list order, with a shared
        /// counter passed by ref. Example: with currentNumber 5 and two leaf children, the lines
        /// become 5, 6 and 7, and the counter ends at 8. Preconditions get no number.
        /// </summary>
        internal void SetLineNumber(ref int currentNumber)
        {
            LineNumber = currentNumber++;
            foreach (var child in GetChildren<Command>(Children))
            {
                child.SetLineNumber(ref currentNumber);
            }
        }

        protected override void OnInitializing(bool publish)
        {
            // The owned lists are initialized before the base item. OnDeleting tears them down in
            // the same order.
            Children.InitializeInternal(publish);
            Preconditions.InitializeInternal(publish);
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Children.DeleteInternal();
            Preconditions.DeleteInternal();
            base.OnDeleting();
        }

        /// <summary>
        /// Visits this item, then Children, then Preconditions. IterateTreeTopDown below leaves
        /// Preconditions out.
        /// </summary>
        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Children.IterateTopDown(actionOnItem);
            Preconditions.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Children.IterateTreeTopDown(actionOnItem);
        }

        protected void SetInvalid()
        {
            IsValid = false;
        }

        /// <summary>
        /// IsValid is cleared before Set runs, so it is cleared even when the value does not
        /// change.
        /// </summary>
        protected bool SetAndSetInvalid<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            SetInvalid();
            return Set(ref field, value, propertyName);
        }
        #endregion
        #region Convert
        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // Only a Core.Data command gets these fields. Other items go straight to base.Convert.
            if (item is Core.Data.Programs.Commands.Command command)
            {
                command.KeepWhenPlanning = KeepWhenPlanning;
                command.IsSynchronous = IsSynchronous;
                command.TaskContinuationOption = TaskContinuationOption;
                command.IsEnabled = IsEnabled;
                command.LineNumber = LineNumber;
                command.HasBreakPoint = HasBreakPoint;
                command.TimeOut = TimeOut;
                command.IsValid = IsValid;

                foreach (Item child in Children)
                {
                    // Nested items are converted recursively through the converter, in list order.
                    command.Children.Add(converter.Convert<Core.Data.Programs.Commands.Command>(child));
                }

                foreach (Item precondition in Preconditions)
                {
                    command.Preconditions.Add(converter.Convert<Core.Data.Programs.Commands.Command>(precondition));
                }
            }

            base.Convert(converter, item);
        }
        #endregion
        /// <summary>
        /// Only Children changes matter here. The whole repository is renumbered through
        /// UpdateProgramLineNumbers, and then this command is invalidated. Changes to Preconditions
        /// do neither.
        /// </summary>
        internal override void OnListChanged(string listName)
        {
            base.OnListChanged(listName);
            if (listName != nameof(Children)) return;

            FindParent<Repository>()?.UpdateProgramLineNumbers();
            SetInvalid();
        }

        /// <summary>
        /// Routes a list message to the collection whose ListName matches, after the base handling.
        /// </summary>
        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            base.OnListChanged(listName, listMessage);
            if (listName == Preconditions.ListName)
            {
                Preconditions.HandleListChanged(listMessage);
            }
            if (listName == Children.ListName)
            {
                Children.HandleListChanged(listMessage);
            }
        }

        /// <summary>
        /// Resolves the two owned lists by name and falls back to the base item for any other name.
        /// </summary>
        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Preconditions.ListName)
            {
                return Preconditions;
            }

            if (listName == Children.ListName)
            {
                return Children;
            }

            return base.GetListByName(listName);
        }

        /// <summary>
        /// Applies remote changes straight to the fields so the undo and notification paths in the
        /// setters are skipped. The casts need newValue to be the exact boxed type, or they throw
        /// InvalidCastException. Unknown names pass to base only.
        /// </summary>
        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(KeepWhenPlanning):
                    _keepWhenPlanning = (bool)newValue;
                    break;
                case nameof(IsSynchronous):
                    _isSynchronous = (bool)newValue;
                    // Mirrors the IsSynchronous setter, which also invalidates the command.
                    SetInvalid();
                    break;
                case nameof(TaskContinuationOption):
                    _taskContinuationOption = (TaskContinuationOption)newValue;
                    break;
                case nameof(IsEnabled):
                    _isEnabled = (bool)newValue;
                    break;               
                case nameof(IsValid):
                    _isValid = (bool)newValue;
                    break;
                case nameof(LineNumber):
                    _lineNumber = (int)newValue;
                    break;
                case nameof(HasBreakPoint):
                    _hasBreakPoint = (bool)newValue;
                    break;
                case nameof(TimeOut):
                    _timeOut = (double)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
