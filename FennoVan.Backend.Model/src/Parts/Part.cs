/*
 * Models a part that owns a Features collection of feature items. The converting constructor
 * builds each feature from the data part with converter.Create and adds it with AddOnLoad. Convert
 * nests a fully converted copy of every feature in the data part, so features travel with the part
 * rather than as ids. Initialisation, deletion, tree iteration, list messages and list lookup are
 * all passed on to Features alongside the base handling. Only features dropped inside are accepted
 * into the collection.
 */
using System;

using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Fixtures;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Parts
{
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Parts.Part))]
    public class Part : PhysicalItem, ISnappableModel, IDependency
    {
        internal Part(IModelManager modelManager) : base(modelManager)
        {
            Features = new ObservableCollection(this, nameof(Features), ModelManager);
        }

        internal Part(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            // Created before the type check so that Features exists even when item is not a data
            // part.
            Features = new ObservableCollection(this, nameof(Features), ModelManager);

            if (!(item is FennoVan.Core.Data.Parts.Part part)) return;

            foreach (var feature in part.Features)
            {
                // Each data feature becomes a new model item held by this part, unlike
                // Feature.Inputs, which only registers references.
                Features.AddOnLoad(converter.Create<Item>(feature));
            }
        }

        public override string DefaultName { get { return "Part"; } }

        public override GraphicLayer Layer
        {
            get { return GraphicLayer.Object; }
        }

        public ObservableCollection Features { get; }

        protected override void OnInitializing(bool publish)
        {
            // Features are initialised before the base, with the same publish flag.
            Features.InitializeInternal(publish);

            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            // Clearing the fixture's Part runs its setter callback, which resets this part's
            // PhysicalParent to null before the features and the base are deleted.
            var fixture = FindPhysicalParent<Fixture>();
            if (fixture != null)
                fixture.Part = null;

            Features.DeleteInternal();

            base.OnDeleting();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Features.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Features.IterateTreeTopDown(actionOnItem);
        }

        public override void Drop(System.Collections.Generic.List<Item> dropItems, DropPosition dropPosition)
        {
            // TrueForAll is true on an empty list, so an empty Inside drop reaches AddRange with
            // nothing to add; any non-feature in the set sends the whole drop to base.Drop.
            if (dropItems.TrueForAll(item => item is Feature) && dropPosition == DropPosition.Inside)
            {              
                Features.AddRange(dropItems);
            }
            else
            {
                base.Drop(dropItems, dropPosition);
            }
        }

        public override void Drop(System.Collections.Generic.List<Item> dropItems, string listName, DropPosition dropPosition)
        {
            // Other list names are ignored, with no fallback to base.Drop.
            if (listName != Features.ListName)
                return;

            if (dropItems.TrueForAll(item => item is Feature) && dropPosition == DropPosition.Inside)
            {
                Features.AddRange(dropItems);
            }
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Parts.Part vPart)
            {
                foreach (var feature in Features)
                {
                    vPart.Features.Add(converter.Convert<Core.Data.Item>(feature));
                }
            }

            base.Convert(converter, item);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // The literal equals nameof(Features), the name given to the collection in both
            // constructors.
            if (listName == "Features")
            {
                Features.HandleListChanged(listMessage);
            }

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Features.ListName)
                return Features;

            return base.GetListByName(listName);
        }
    }
}
