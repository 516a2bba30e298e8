/*
 * Command that holds a collection of references to other commands under the list name
 * "CommandsToAwait". Loading gives each stored key to the converter when the data item has such a
 * list. Convert appends each referenced item's Id to the data item's list. List-change messages
 * and list lookups by that name go to the collection and are then passed to the base.
 */
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Synchronization
{
    [TypeMapping(typeof(Core.Data.Programs.Synchronization.SyncCommand))]
    public class SyncCommand : Command
    {
        internal SyncCommand(IModelManager modelManager)
            : base(modelManager)
        {
            // The name given here must match the strings compared in OnListChanged and
            // GetListByName.
            CommandsToAwait = new ObservableReferenceCollection(this, "CommandsToAwait", ModelManager);
        }

        internal SyncCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            CommandsToAwait = new ObservableReferenceCollection(this, "CommandsToAwait", ModelManager);
            // The as-cast and null checks mean that a data item of another type, or one without a
            // list, leaves the collection empty.
            var syncCommand = item as Core.Data.Programs.Synchronization.SyncCommand;
            if (syncCommand?.CommandsToAwait != null)
            {
                foreach (var key in syncCommand.CommandsToAwait)
                    converter.RegisterReference(CommandsToAwait, key);
            }
        }

        #region Overrides of Item

        public override string DefaultName => "Sync Cmd";

        #endregion

        #region Properties

        public ObservableReferenceCollection CommandsToAwait { get; }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Synchronization.SyncCommand cmd)
            {
                // Ids are added to the list the data item already holds, in the collection's
                // order.
                foreach (var aItem in CommandsToAwait)
                    cmd.CommandsToAwait.Add(aItem.Id);
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        #region Message Handling - Lists

        public override void OnListChanged(string listName, Communication.Messaging.Data.ListChangedEvent listMessage)
        {
            // Only messages for this list name are applied to the collection; all messages still
            // reach the base.
            if (listName == "CommandsToAwait")
            {
                CommandsToAwait.HandleListChanged(listMessage);
            }
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == "CommandsToAwait")
            {
                return CommandsToAwait;
            }
            return base.GetListByName(listName);
        }

        #endregion

        #endregion
    }
}
