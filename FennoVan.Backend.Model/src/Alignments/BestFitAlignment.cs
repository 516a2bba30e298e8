/*
 * Model item for a best-fit alignment: a reference target group, a list of input measurements, a
 * nullable validity flag, a fit result and behaviour settings. Built from a data item, it copies
 * plain values at once and only registers the group and input keys with the converter. Convert
 * writes the group id and input ids back. Incoming property and list messages update the fields
 * and Inputs directly. A new reference group or a dependency change schedules an update through
 * ModelManager.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Measurements;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Alignments;
using FennoVan.Core.Data.Features.Behaviours;
using FennoVan.Core.Data.Fitting;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Alignments
{
    [TypeMapping(typeof(Core.Data.Alignments.BestFitAlignment))]
    public class BestFitAlignment : Alignment, IMeasurable
    {
        /// <summary>
        /// The group reference is kept as a DependencyProperty and read or written through Get and
        /// SetAndNotify, not as a plain field.
        /// </summary>
        private readonly DependencyProperty _referenceTargetGroup;
        /// <summary>
        /// Nullable; it stays null unless the data item or the setter supplies a value.
        /// </summary>
        private bool? _isValid;
        private FitResult _fitResult;
        /// <summary>
        /// Initialised so a new alignment starts with a behaviour object; the data constructor
        /// replaces it with the data item's value.
        /// </summary>
        private BestFitBehaviour _behaviour = new BestFitBehaviour();

        [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
        internal BestFitAlignment(IModelManager modelManager)
            : base(modelManager)
        {
            Inputs = new ObservableInputsCollection(this, nameof(Inputs), modelManager);
            _referenceTargetGroup = new DependencyProperty(this, nameof(ReferenceTargetGroup), true);
        }

        [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
        internal BestFitAlignment(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Inputs and the dependency are created before the type check below, so both exist
            // even when item is not a matching data object.
            Inputs = new ObservableInputsCollection(this, nameof(Inputs), modelManager);
            _referenceTargetGroup = new DependencyProperty(this, nameof(ReferenceTargetGroup), true);

            // Any other object keeps the defaults: null validity and fit result, a new behaviour,
            // no group and no inputs.
            if (!(item is FennoVan.Core.Data.Alignments.BestFitAlignment dataItem))
                return;
            _behaviour = dataItem.Behaviour;
            _isValid = dataItem.IsValid;
            _fitResult = dataItem.FitResult;

            // Only keys are handed to the converter; this constructor does not turn them into a
            // Group or input items itself.
            converter.RegisterReference(_referenceTargetGroup, dataItem.ReferenceTargetGroup);
            foreach (var taskId in dataItem.Inputs)
                converter.RegisterReference(Inputs, taskId);
        }

        public override string DefaultName => "Best Fit Alignment";

        public Group ReferenceTargetGroup
        {
            get => _referenceTargetGroup.Get<Group>();
            set => _referenceTargetGroup.SetAndNotify(value);
        }

        public bool? IsValid
        {
            get => _isValid;
            set => Set(ref _isValid, value);
        }

        public FitResult FitResult
        {
            get => _fitResult;
            set => Set(ref _fitResult, value);
        }

        public BestFitBehaviour Behaviour
        {
            get => _behaviour;
            set => Set(ref _behaviour, value);
        }

        public ObservableInputsCollection Inputs { get; }

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override void OnDeleting()
        {
            Inputs.DeleteInternal();
            base.OnDeleting();
        }

        internal override void IterateAllTopDown(System.Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);
            Inputs.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(System.Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Inputs.IterateTreeTopDown(actionOnItem);
        }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // Every dropped item must be a Measurement and the position must be Inside; otherwise
            // base handles the drop. An empty list passes TrueForAll, so AddRange then gets
            // nothing.
            if (dropItems.TrueForAll(item => item is Measurement) && dropPosition == DropPosition.Inside)
            {
                Inputs.AddRange(dropItems);
                return;
            }

            base.Drop(dropItems, dropPosition);
        }

        public override void Drop(List<Item> dropItems, string listName, DropPosition dropPosition)
        {
            // Drops into any other list are ignored. Unlike the overload above, mixed items or
            // other positions get no fallback to base.
            if (listName != Inputs.ListName)
                return;
            if (dropItems.TrueForAll(item => item is Measurement) && dropPosition == DropPosition.Inside)
            {
                Inputs.AddRange(dropItems);
            }
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Alignments.BestFitAlignment dataItem)
            {
                dataItem.ReferenceTargetGroup = ReferenceTargetGroup?.Id;
                dataItem.IsValid = IsValid;
                dataItem.Behaviour = Behaviour;
                dataItem.FitResult = FitResult;

                // Ids are appended to dataItem.Inputs and do not replace entries already there.
                foreach (var task in Inputs)
                    dataItem.Inputs.Add(task.Id);
            }
            base.Convert(converter, item);
        }

        internal override void OnDependencyChanged()
        {
            // Alignment's override also calls ScheduleUpdate for this item, so one dependency
            // change reaches ScheduleUpdate twice.
            ModelManager.ScheduleUpdate(this);
            base.OnDependencyChanged();
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Applies an incoming change to the fields directly rather than through the setters.
            // Names not matched here only reach base.
            switch (propertyName)
            {
                case nameof(IsValid):
                    _isValid = (bool?) newValue;
                    break;
                case nameof(FitResult):
                    _fitResult = (FitResult) newValue;
                    break;
                case nameof(Behaviour):
                    _behaviour = (BestFitBehaviour) newValue;
                    break;
                case nameof(ReferenceTargetGroup):
                    // The new value is a key that is resolved into a Group. Unlike the other
                    // properties, a new reference target also schedules an update.
                    _referenceTargetGroup.SetFromKey<Group>(newValue);
                    ModelManager.ScheduleUpdate(this);
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Inputs gets its own list messages, and base receives every message either way.
            if (listName == Inputs.ListName)
                Inputs.HandleListChanged(listMessage);

            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Inputs.ListName)
                return Inputs;
            return base.GetListByName(listName);
        }
    }
}
