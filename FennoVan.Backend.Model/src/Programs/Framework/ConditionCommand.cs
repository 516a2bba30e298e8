/*
 * An abstract command that owns a child collection of condition items, mapped to the data-layer
 * ConditionCommand. The collection is built in both constructors, filled from the data item when
 * loading, and taken along in initialisation, deletion, top-down iteration and conversion.
 * List-change messages and list lookups by name are routed to it when the name matches, with all
 * other names left to the base class.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Core.Data.Programs.Framework;
using LanreFen.FennoVan.Core.Attributes;
using System;

namespace FennoVan.Backend.Model.Programs.Framework
{
    using ObservableCollection = Backend.Model.Collections.ObservableCollection;

    [TypeMapping(typeof(Core.Data.Programs.Framework.ConditionCommand))]
    public abstract class ConditionCommand : Commands.Command
    {
        #region ctor
        internal ConditionCommand(IModelManager modelManager)
            : base(modelManager)
        {
            // Creating the collection in both constructors guarantees Conditions is never null for
            // the other members.
            Conditions = new ObservableCollection(this, nameof(Conditions), modelManager);
        }

        internal ConditionCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            Conditions = new ObservableCollection(this, nameof(Conditions), modelManager);

            if (!(item is Core.Data.Programs.Framework.ConditionCommand command))
                return;

            foreach (var condition in command.Conditions)
            {
                // Each data condition is turned into a model Item by the converter and added with
                // AddOnLoad.
                Conditions.AddOnLoad(converter.Create<Item>(condition));
            }
        }
        #endregion

        #region properties
        public override string DefaultName => "If";

        public override bool IsLeaf => false;

        public ObservableCollection Conditions { get; }
        #endregion

        #region abstract hook method override
        protected override void OnInitializing(bool publish)
        {
            // Conditions are initialised before the command itself; deletion below follows the
            // same children-first order.
            Conditions.InitializeInternal(publish);
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Conditions.DeleteInternal();
            base.OnDeleting();
        }
        #endregion

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            // The command is visited before its conditions, giving parent-before-child order.
            base.IterateAllTopDown(actionOnItem);
            Conditions.IterateTopDown(actionOnItem);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Framework.ConditionCommand conditionCommand)
            {
                foreach (var condition in Conditions)
                {
                    // Each condition is converted as a data Command and appended to whatever the
                    // data item's list already holds.
                    conditionCommand.Conditions.Add(converter.Convert<Core.Data.Programs.Commands.Command>(condition));
                }
            }

            base.Convert(converter, item);
        }

        #region IChangeHandler
        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Base handling runs first; the message is then forwarded to Conditions only when its
            // list name matches.
            base.OnListChanged(listName, listMessage);

            if (listName == Conditions.ListName)
            {
                Conditions.HandleListChanged(listMessage);
            }
        }

        /// <summary>
        /// Returns the condition collection for its own name, otherwise falls back to the base
        /// lookup.
        /// </summary>
        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Conditions.ListName)
                return Conditions;

            return base.GetListByName(listName);
        }
        #endregion
    }
}
