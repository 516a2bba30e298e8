/*
 * Collects the settings for pulling circles and cylinders out of a set of CAD objects, then runs
 * the extraction as one command. SetCadToys stores the input, and together with the ExtractCircles
 * and ExtractCylinders flags it decides whether ExtractCommand can run; each of these re-raises
 * the command's can-execute check. Six lazily built LengthValue editors each read one private
 * double. When the user edits one, it returns a SetPropertyAndReorderCollectionCommand over its
 * min/max field pair, run through the OperationGrouper's runner. ExtractCommand hands the flags
 * and all six limits to ExtractManyGeometriesFromCadCommand and closes the view. Closing cancels a
 * pending CAD-selection prompt and accepts the grouped operations.
 */
namespace UI.WpfCore.ViewModels {
    using System.Collections.Generic;
    using System.Composition;
    using System.Linq;
    using Prism.Commands;
    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;
    using UI.BusinessLogic;
    using UI.BusinessLogic.Commands;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Helpers;
    using UI.BusinessLogic.ViewModels.Base;
    using UI.Interfaces.Attributes;
    using UI.Interfaces.Dialogs;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    [Export(typeof(IExtractManyGeometriesFromCAD))]
    public class ExtractMultipleFeaturesFromCadViewModel : ViewBoss, IExtractManyGeometriesFromCAD {
        /// <summary>
        /// Stays null until SetCadToys runs. The can-execute predicate calls Any() on it once
        /// either flag is true, so SetCadToys must run before a flag is turned on and the check is
        /// evaluated.
        /// </summary>
        GarsaliaThreadSafeList<CADToy> _cadToysToExtractFrom;
        public void SetCadToys(IEnumerable<CADToy> cadToys) {
            // Distinct drops repeated CAD objects, so [a, b, a] is stored as [a, b]. Each call
            // replaces the previous list instead of adding to it.
            _cadToysToExtractFrom = new GarsaliaThreadSafeList<CADToy>(cadToys.Distinct().ToList());
            // Emptiness of the list is half of the can-execute condition, so the command is
            // re-checked whenever the list changes.
            ExtractCommand.RaiseCanExecuteChangedOnUi();
        }
        
        private bool _extractCircles;
        public bool ExtractCircles {
            get { return _extractCircles; }
            set {
                // Returning early on an unchanged value avoids a redundant change notification and
                // can-execute re-check when a binding writes back the same value.
                if (value == _extractCircles) return;
                _extractCircles = value;
                RaisePropertyChanged();
                // Turning extraction kinds on or off can enable or disable ExtractCommand.
                ExtractCommand.RaiseCanExecuteChangedOnUi();
            }
        }

        /******************/
        // Min circle diameter

        private double _minCircleDiameter;
        /// <summary>
        /// Built on first access by CircleDiameterMin. The field _minCircleDiameter holds the
        /// actual number.
        /// </summary>
        private LengthValue _circleDiameterMin;

        /// <summary>
        /// Minimum diameter of circle extraction
        /// </summary>
        [Refreshable]
        public LengthValue CircleDiameterMin {
            get {
                if (_circleDiameterMin == null) {
                    // DataSource is a lambda, so the editor always reads the current field value
                    // rather than a value captured at creation. MinValue 0 sets the editor's lower
                    // bound.
                    _circleDiameterMin = new LengthValue(() => Facade, () => Strings.Min) {
                        DataSource = () => _minCircleDiameter,
                        MinValue = 0,
                        OnUserChanged = () => {
                            // Resolving the field through nameof keeps the lookup tied to the
                            // field if it is renamed.
                            var prop = this.GetPropOrField(nameof(_minCircleDiameter));
                            // The pair is always listed as min then max, here and in the max
                            // getter, whichever of the two is being edited.
                            return new SetPropertyAndReorderCollectionCommand(Facade, _circleDiameterMin.BuildingValue, prop,
                                new List<IPropFieldEx>() { prop, this.GetPropOrField(nameof(_maxCircleDiameter)) }, this) {
                                    // Edits run through the OperationGrouper's runner. That
                                    // grouper is accepted in Closing.
                                    Runner = OperationGrouper.DesiredRunner
                                };
                        }
                    };
                }

                return _circleDiameterMin;

            }
        }



        /******************/
        // Max circle diameter

        /// <summary>
        /// Maximum diameter of circle extraction
        /// </summary>
        private double _maxCircleDiameter;
        /// <summary>
        /// Lazy editor for _maxCircleDiameter; it is the mirror of _circleDiameterMin.
        /// </summary>
        private LengthValue _circleDiameterMax;

        [Refreshable]
        public LengthValue CircleDiameterMax {
            get {
                if (_circleDiameterMax == null) {
                    _circleDiameterMax = new LengthValue(() => Facade, () => Strings.Max) {
                        DataSource = () => _maxCircleDiameter,
                        MinValue = 0,
                        OnUserChanged = () => {
                            var prop = this.GetPropOrField(nameof(_maxCircleDiameter));
                            // The min field stays first in the pair even though the max field is
                            // the one being set.
                            return new SetPropertyAndReorderCollectionCommand(Facade, _circleDiameterMax.BuildingValue, prop,
                                new List<IPropFieldEx>() { this.GetPropOrField(nameof(_minCircleDiameter)), prop }, this) {
                                Runner = OperationGrouper.DesiredRunner
                            };
                        }
                    };
                }
                return _circleDiameterMax;
            }
        }


        /************/

        private bool _extractCylinders;
        /// <summary>
        /// This flag has the same notify and re-check pattern as ExtractCircles.
        /// </summary>
        public bool ExtractCylinders {
            get { return _extractCylinders; }
            set {
                if (value == _extractCylinders) return;
                _extractCylinders = value;
                RaisePropertyChanged();
                ExtractCommand.RaiseCanExecuteChangedOnUi();
            }
        }

        /******************/
        // Min cylinder diameter

        private double _minCylinderDiameter;
        /// <summary>
        /// Lazy editor for _minCylinderDiameter, built the same way as the circle editors.
        /// </summary>
        private LengthValue _cylinderDiameterMin;

        /// <summary>
        /// Minimum diameter of cylinder extraction
        /// </summary>
        [Refreshable]
        public LengthValue CylinderDiameterMin {
            get {
                if (_cylinderDiameterMin == null) {
                    _cylinderDiameterMin = new LengthValue(() => Facade, () => Strings.Min) {
                        DataSource = () => _minCylinderDiameter,
                        MinValue = 0,
                        OnUserChanged = () => {
                            var prop = this.GetPropOrField(nameof(_minCylinderDiameter));
                            return new SetPropertyAndReorderCollectionCommand(Facade, _cylinderDiameterMin.BuildingValue, prop,
                                new List<IPropFieldEx>() { prop, this.GetPropOrField(nameof(_maxCylinderDiameter)) }, this) {
                                Runner = OperationGrouper.DesiredRunner
                            };
                        }
                    };
                }

                return _cylinderDiameterMin;

            }
        }



        /******************/
        // Max cylinder diameter

        /// <summary>
        /// Maximum diameter of cylinder extraction
        /// </summary>
        private double _maxCylinderDiameter;
        /// <summary>
        /// Lazy editor for _maxCylinderDiameter.
        /// </summary>
        private LengthValue _cylinderDiameterMax;

        [Refreshable]
        public LengthValue CylinderDiameterMax {
            get {
                if (_cylinderDiameterMax == null) {
                    _cylinderDiameterMax = new LengthValue(() => Facade, () => Strings.Max) {
                        DataSource = () => _maxCylinderDiameter,
                        MinValue = 0,
                        OnUserChanged = () => {
                            var prop = this.GetPropOrField(nameof(_maxCylinderDiameter));
                            return new SetPropertyAndReorderCollectionCommand(Facade, _cylinderDiameterMax.BuildingValue, prop,
                                new List<IPropFieldEx>() { this.GetPropOrField(nameof(_minCylinderDiameter)), prop }, this) {
                                Runner = OperationGrouper.DesiredRunner
                            };
                        }
                    };
                }
                return _cylinderDiameterMax;
            }
        }

        /******************/
        // Min cylinder length

        private double _minCylinderLength;
        /// <summary>
        /// Lazy editor for _minCylinderLength. Length limits are passed to the extraction only
        /// together with the cylinder diameter limits.
        /// </summary>
        private LengthValue _cylinderLengthMin;

        /// <summary>
        /// Minimum length of cylinder extraction
        /// </summary>
        [Refreshable]
        public LengthValue CylinderLengthMin {
            get {
                if (_cylinderLengthMin == null) {
                    _cylinderLengthMin = new LengthValue(() => Facade, () => Strings.Min) {
                        DataSource = () => _minCylinderLength,
                        MinValue = 0,
                        OnUserChanged = () => {
                            var prop = this.GetPropOrField(nameof(_minCylinderLength));
                            return new SetPropertyAndReorderCollectionCommand(Facade, _cylinderLengthMin.BuildingValue, prop,
                                new List<IPropFieldEx>() { prop, this.GetPropOrField(nameof(_maxCylinderLength)) }, this) {
                                Runner = OperationGrouper.DesiredRunner
                            };
                        }
                    };
                }

                return _cylinderLengthMin;

            }
        }



        /******************/
        // Max cylinder length

        /// <summary>
        /// Maximum length of cylinder extraction
        /// </summary>
        private double _maxCylinderLength;
        /// <summary>
        /// Lazy editor for _maxCylinderLength. Its pair is listed min first, like the other
        /// editors.
        /// </summary>
        private LengthValue _cylinderLengthMax;

        [Refreshable]
        public LengthValue CylinderLengthMax {
            get {
                if (_cylinderLengthMax == null) {
                    _cylinderLengthMax = new LengthValue(() => Facade, () => Strings.Max) {
                        DataSource = () => _maxCylinderLength,
                        MinValue = 0,
                        OnUserChanged = () => {
                            var prop = this.GetPropOrField(nameof(_maxCylinderLength));
                            return new SetPropertyAndReorderCollectionCommand(Facade, _cylinderLengthMax.BuildingValue, prop,
                                new List<IPropFieldEx>() { this.GetPropOrField(nameof(_minCylinderLength)), prop }, this) {
                                Runner = OperationGrouper.DesiredRunner
                            };
                        }
                    };
                }
                return _cylinderLengthMax;
            }
        }

        /******************/
        private DelegateCommand _extractCommand;

        public DelegateCommand ExtractCommand {
            get {
                // Created once and cached. The execute delegate reads the flags and limit fields
                // when it runs, not when the command is created, so the latest edits are used.
                return _extractCommand ?? (_extractCommand = new DelegateCommand(() => {
                    // Parameters go in a fixed order: CAD list, circle flag, circle min/max
                    // diameter, cylinder flag, cylinder min/max diameter, then cylinder min/max
                    // length.
                    new ExtractManyGeometriesFromCadCommand
                        (Facade, _cadToysToExtractFrom, ExtractCircles, _minCircleDiameter, _maxCircleDiameter, ExtractCylinders, 
                        _minCylinderDiameter, _maxCylinderDiameter, _minCylinderLength, _maxCylinderLength).Run();
                    // The view closes right after the extraction runs, which goes through Closing
                    // below.
                    ForceClose();
                }, () => (ExtractCircles || ExtractCylinders) && _cadToysToExtractFrom.Any()));
            }
        }

        public ExtractMultipleFeaturesFromCadViewModel() {

        }


        public override bool Closing() {
            // Only a prompt currently on the CAD-selection step for this extraction is cancelled,
            // so unrelated prompts keep running.
            if (Facade.PromptingManager?.ActivePrompt?.CurrentStep is BusinessLogic.Prompting.SelectCadForMultipleFeatureExtractionStep)
                Facade.PromptingManager.CancelPrompt();

            OperationGrouper.Accept(); //We call this here instead of the Prompting because this can also be closed with the
            //window close button
            base.Dispose();
            // Dispose runs before base.Closing, so the view model is torn down before the close is
            // reported.
            return base.Closing();
        }
        public override string Title { get { return Strings.ExtractMultipleFeaturesFromCadText; } }
        public OperationGrouper OperationGrouper { get; private set; }
        public override void Load(Interfaces.UI.IGarsaliaWindow window = null) {
            base.Load(window);
            // Refresh is requested only after base.Load has attached the window.
            Facade.RequestRefresh(this);
        }
    }
}
