/*
 * Models a measurement feature in the backend item tree, mirroring the shared data feature. It
 * holds validity, datum, creation behaviour, geometry type, fit result and constraint, plus an
 * Inputs list of the features and measurements the feature is built from. The converting
 * constructor copies these values from a data feature and registers each input with the converter,
 * and Convert writes them back, with inputs as ids. Local setters and incoming OnPropertyChanged
 * messages both write the same fields, and changes to geometry, behaviour or a dependency ask the
 * model manager to schedule an update of this feature. Drop either reorders features and groups
 * among their siblings or adds features and measurements to Inputs.
 */
using System;
using System.Collections.Generic;

using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Measurements;
using FennoVan.Backend.Model.Primitives;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Features.Behaviours;
using FennoVan.Core.Data.Features.Constraints;
using FennoVan.Core.Data.Fitting;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Backend.Model.Features
{
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Features.Feature))]
    public class Feature : VisualItem, IMeasurable
    {
        private string _datum;
        /// <summary>
        /// Nullable, and copied unchanged to and from the data feature.
        /// </summary>
        private bool? _isValid;

        private CreationBehaviour _behaviour;
        private FeatureConstraint _constraint;
        private GeometryType _geometry;
        private FitResult _fitResult;

        internal Feature(IModelManager modelManager) : base(modelManager)
        {
            // Only the constructor for new features sets this light yellow, transparent look; the
            // converting constructor below does not set it.
            Inputs = new ObservableInputsCollection(this, "Inputs", modelManager);

            Color = Color.LightGoldenrodYellow;
            IsTransparent = true;
        }

        internal Feature(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            // Created before the type check so that every feature has an Inputs list, even when
            // item is not a data feature.
            Inputs = new ObservableInputsCollection(this, "Inputs", modelManager);

            if (!(item is FennoVan.Core.Data.Features.Feature feature)) return;

            _isValid = feature.IsValid;
            _behaviour = feature.Behaviour;
            _geometry = feature.Geometry;
            _fitResult = feature.FitResult;
            _datum = feature.Datum;
            _constraint = feature.Constraint;

            foreach (var featureInput in feature.Inputs)
            {
                // Each input is registered as a reference against Inputs rather than created here,
                // unlike Part, which builds its features with converter.Create.
                converter.RegisterReference(Inputs, featureInput);
            }
        }

        public override string DefaultName { get { return "Feature"; } }

        public string Datum
        {
            get { return _datum; }
            set { Set(ref _datum, value, nameof(Datum)); }
        }

        public bool? IsValid
        {
            get { return _isValid; }
            set { Set(ref _isValid, value, nameof(IsValid)); }
        }

        public override bool CanDrag
        {
            get { return false; }
        }


        public override GraphicLayer Layer
        {
            get { return GraphicLayer.Feature; }
        }

        public CreationBehaviour Behaviour
        {
            get { return _behaviour; }
            set
            {
                // The update is scheduled only when Set returns true, so assigning the current
                // value again schedules nothing.
                if (Set(ref _behaviour, value, nameof(Behaviour)))
                {
                    ModelManager.ScheduleUpdate(this);
                }
            }
        }

        public FeatureConstraint Constraint
        {
            get { return _constraint; }
            set
            {
                // Unlike Behaviour and Geometry, a constraint change does not schedule an update.
                Set(ref _constraint, value, nameof(Constraint));
            }
        }

        public GeometryType Geometry
        {
            get { return _geometry; }
            set
            {
                if (Set(ref _geometry, value, nameof(Geometry)))
                {
                    ModelManager.ScheduleUpdate(this);
                }
            }
        }

		public FitResult FitResult
        {
            get { return _fitResult; }
            set { Set(ref _fitResult, value, nameof(FitResult)); }
        }

        public ObservableInputsCollection Inputs { get; }

        /// <summary>
        /// Returns the first entry in Primitives flagged as nominal; the null-conditional test
        /// skips entries that are not Primitive, and the result is null when nothing matches.
        /// </summary>
        public Primitive Nominal => 
            Primitives.FirstOrDefault(primitive => (primitive as Primitive)?.IsNominal ?? false) as Primitive;

        public Primitive Actual => 
            Primitives.FirstOrDefault(primitive => (primitive as Primitive)?.IsActual ?? false) as Primitive;

        /// <summary>
        /// Uses the actual primitive when there is one and the nominal one otherwise; false when
        /// the feature has neither.
        /// </summary>
        public bool Is2DFeature => GetActualOrIfNullNominal()?.Is2DFeature ?? false;

        public override void Accept(IUpdateVisitor visitor)
        {
            visitor.Visit(this);
        }

        protected override void OnDeleting()
        {
            base.OnDeleting();

            // Runs after base.OnDeleting, so the base deletion steps still see Inputs intact.
            Inputs.DeleteInternal();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            // Base items are visited before the inputs, which keeps the order top-down;
            // IterateTreeTopDown below follows the same order.
            base.IterateAllTopDown(actionOnItem);
            Inputs.IterateTopDown(actionOnItem);
        }

        internal override void IterateTreeTopDown(Action<Item> actionOnItem)
        {
            base.IterateTreeTopDown(actionOnItem);
            Inputs.IterateTreeTopDown(actionOnItem);

        }
        public Primitive GetActualOrIfNullNominal()
        {
            return Actual ?? Nominal;
        }

        public override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // List.TrueForAll is true on an empty list, so an empty Before or After drop inserts
            // nothing here, and an empty Inside drop reaches Inputs.AddRange with no items.
            if (dropItems.TrueForAll(item => item is Feature || item is Group) && dropPosition != DropPosition.Inside)
            {
                // Drop features/groups before or after feature/group
                var newItems = new List<Item>();
                // Every item has already passed the Feature-or-Group test, so this loop copies all
                // of them in their original order.
                foreach (var dropItem in dropItems)
                {
                    if (dropItem is Feature feature)
                        newItems.Add(feature);
                    if (dropItem is Group group)
                        newItems.Add(group);
                }

                // Siblings live in the nearest enclosing group's Children if there is one, and
                // otherwise in the repository's CellItems; if neither parent exists, nothing is
                // inserted.
                var existingGroup = this.FindParent<Group>();
                if (existingGroup != null)
                {
                    if (dropPosition == DropPosition.Before)
                    {
                        existingGroup.Children.InsertRangeBefore(this, newItems);
                    }
                    else
                    {
                        existingGroup.Children.InsertRangeAfter(this, newItems);
                    }
                }
                else
                {
                    var repository = this.FindParent<Repository>();
                    if (repository != null)
                    {
                        if (dropPosition == DropPosition.Before)
                        {
                            repository.CellItems.InsertRangeBefore(this, newItems);
                        }
                        else
                        {
                            repository.CellItems.InsertRangeAfter(this, newItems);
                        }
                    }
                }
            }
            else if(dropItems.TrueForAll(item => item is Feature || item is Measurement) && dropPosition == DropPosition.Inside)
            {
                // Features or measurements dropped inside a feature become its inputs; mixed sets,
                // and groups dropped Inside, fall through to base.Drop.
                Inputs.AddRange(dropItems);
            }
            else
            {
                base.Drop(dropItems, dropPosition);
            }
        }

        public override void Drop(List<Item> dropItems, string listName, DropPosition dropPosition)
        {
            // Requests for any other list are ignored, with no fallback to base.Drop as the other
            // overload has.
            if (listName != Inputs.ListName)
                return;

            if (dropItems.TrueForAll(item => item is Feature || item is Measurement) && dropPosition == DropPosition.Inside)
            {
                Inputs.AddRange(dropItems);
            }
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if(item is FennoVan.Core.Data.Features.Feature vFeature)
            {
                vFeature.Datum = Datum;
                vFeature.Behaviour = Behaviour;
                vFeature.IsValid = IsValid;
                vFeature.Geometry = Geometry;
                vFeature.FitResult = FitResult;
                vFeature.Constraint = Constraint;

                foreach (var featureInput in Inputs)
                {
                    // Inputs are written as ids only, whereas Part.Convert nests fully converted
                    // features.
                    vFeature.Inputs.Add(featureInput.Id);
                }
            }
            
            // Runs even when item is not a data feature, so the base fields are always written.
            base.Convert(converter, item);
        }

        internal override void OnDependencyChanged()
        {
            // A change in any dependency schedules this feature for re-evaluation before the base
            // handling runs.
            ModelManager.ScheduleUpdate(this);

            base.OnDependencyChanged();
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // Fields are assigned directly instead of through the setters. Geometry and Behaviour
            // then schedule the same update their setters would, while the other properties only
            // store the value.
            switch (propertyName)
            {
                case "IsValid":
                    _isValid = (bool?)newValue;
                    break;
                case "Datum":
                    _datum = (string)newValue;
                    break;
                case "FitResult":
                    _fitResult = (FitResult)newValue;
                    break;
                case "Geometry":
                    _geometry = (GeometryType)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case "Behaviour":
                    _behaviour = (CreationBehaviour)newValue;
                    ModelManager.ScheduleUpdate(this);
                    break;
                case "Constraint":
                    _constraint = (FeatureConstraint)newValue;
                    break;
                default:
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            if (listName == Inputs.ListName)
            {
                // Only the Inputs list is handled here; base.OnListChanged runs for every list
                // name.
                Inputs.HandleListChanged(listMessage);
            }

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
