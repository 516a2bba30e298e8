/*
 * Model-side tracker face that holds one reflector and a list of LEDs, plus editable, index and
 * dirty flags. A new face gets a freshly created reflector and an empty LED list. A face loaded
 * from a data Face copies the flags and converts the reflector and each LED through the converter.
 * Convert writes the same state back to a data Face before the base class adds its own part.
 * Initialize, delete and top-down iteration run the base class first and then the LED list, and
 * list-change messages and lookups by the name Leds are routed to that list.
 */
namespace FennoVan.Backend.Model.Tools.Tracker
{
    using System;
    
    using FennoVan.Backend.Model.Collections;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Backend.Model.Primitives;
    using FennoVan.Communication.Messaging.Data;
    using FennoVan.Core.Data.Tools.Tracker;

    using LanreFen.FennoVan.Core.Attributes;

    [TypeMapping(typeof(FennoVan.Core.Data.Tools.Tracker.Face))]
    public class Face : VisualItem
    {
        internal Face(IModelManager modelManager)
            : base(modelManager)
        {
            Reflector = modelManager.Create<FaceReflector>();

            Leds = new ObservableCollection(this, "Leds", ModelManager);
        }

        internal Face(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // When item is not a data Face, the constructor returns early and leaves Reflector and
            // Leds null, with the flags at false and the index at 0.
            var face = item as FennoVan.Core.Data.Tools.Tracker.Face;

            if (face == null)
            {
                return;
            }

            IsEditable = face.IsEditable;
            FaceIndex = face.FaceIndex;
            IsDirty = face.IsDirty;

            Reflector = converter.Create<FaceReflector>(face.Reflector);

            Leds = new ObservableCollection(this, "Leds", ModelManager);
            foreach (var led in face.Leds)
            {
                // Each data LED is turned into a model Item by the converter and added with
                // AddOnLoad.
                Leds.AddOnLoad(converter.Create<Item>(led));
            }
        }

        public override string DefaultName => "Face";

        /// <summary>
        /// Assignments are discarded, so whether the face can be dragged always follows IsEditable.
        /// </summary>
        public override bool CanDrag
        {
            get => IsEditable; 
            set
            {
            }
        }

        public bool IsEditable
        {
            get;
            set;
        }

        public int FaceIndex
        {
            get;
            set;
        }

        public bool IsDirty
        {
            get;
            set;
        }

        public FaceReflector Reflector { get; }

        public ObservableCollection Leds { get; }

        protected override void OnInitializing(bool publish)
        {
            //// Call Parent Class To Initialize Base Class Properties
            base.OnInitializing(publish);

            // Initialize Lists
            Leds.InitializeInternal(publish);
        }

        protected override void OnDeleting()
        {
            //// Call Parent Class To Delete Base Class Properties
            base.OnDeleting();

            Leds.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Leds.IterateTopDown(actionOnItem);
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var face = item as FennoVan.Core.Data.Tools.Tracker.Face;
            if (face != null)
            {
                face.IsEditable = IsEditable;
                face.FaceIndex = FaceIndex;
                face.IsDirty = IsDirty;

                face.Reflector = converter.Convert<Core.Data.Primitives.FaceReflector>(Reflector);
                foreach (var led in Leds)
                {
                    face.Leds.Add(converter.Convert<Core.Data.Primitives.FaceReflector>(led));
                }
            }

            //// Call Parent Class To Convert Base Class Properties
            base.Convert(converter, item);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Only messages for the list named Leds are applied here; every message, matched or
            // not, is then passed on to the base class.
            if (listName == "Leds")
            {
                Leds.HandleListChanged(listMessage);
            }

            //// Base IModelList
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            // Returns the LED list when the name matches its ListName and otherwise defers to the
            // base lookup.
            if (listName == Leds.ListName)
            {
                return Leds;
            }

            return base.GetListByName(listName);
        }
    }
}
