/*
 * Presents the settings and results of a cross-section analysis as bindable values for a property
 * panel. Each value reads the analysis or its Settings and writes changes back through a
 * SetPropertyOrFieldCommand on the facade. Each value is built on first get and cached in a
 * backing field; its DataSource and OnUserChanged lambdas read current state on every call.
 * Results flow from Toy.Results through InputList into CutToys, and the cut chosen there is kept
 * in _selectedCutToy, which SelectedCut, ViewSelectedSectionCut and OnMakeCopies read. Prompt
 * toggle buttons start workflows that pick the nominal, add inputs, make offset copies and create
 * new cut planes.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class CrossSectionAnalysisSettingsBindable : RefreshableVmBase, IHaveInputBucketControl, IExposeToy
    {
        private ResultItemBindable _selectedCutToy;
        private IFacade _facade;
        /// <summary>
        /// Handed unchanged to every ResultItemBindable that InputList builds, so each result
        /// judges its own tolerance state with the same rule.
        /// </summary>
        private readonly Func<double, bool> _isOutsideTolerance;
        private UnitlessValue _autoRejectionSigma;

        public CrossSectionAnalysisSettingsBindable(CrossSectionAnalysis crossSectionAnalysis, IFacade facade, Func<double, bool> isOutsideTolerance)
        {
            Toy = crossSectionAnalysis;
            _facade = facade;
            _isOutsideTolerance = isOutsideTolerance;
        }

        public CrossSectionAnalysis Toy
        {
            get;
            private set;
        }

        public CrossSectionAnalysisSettings Settings => Toy.Settings;

        public ResultItemBindable SelectedCut => _selectedCutToy;

        [RefreshableAttribute]
        public UnitlessValue AutoRejectionSigma
        {
            get
            {
                // The OnUserChanged lambda reads _autoRejectionSigma.BuildingValue only when the
                // user edits, after this assignment has finished, so referring to the field inside
                // its own initializer works.
                if (_autoRejectionSigma == null)
                {
                    _autoRejectionSigma = new UnitlessValue(() => _facade, () => Strings.Auto_Rejection_Sigma, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => Settings.AutoRejectionSigma,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Settings, nameof(Settings.AutoRejectionSigma), _autoRejectionSigma.BuildingValue, Toy)
                    };
                }

                return _autoRejectionSigma;
            }
        }

        /// <summary>
        /// Holds the toggle state of PickNominal and is written through InPickNominalPrompt, so
        /// each change also requests a refresh of that button.
        /// </summary>
        private bool _inPickNominalPrompt;
        private PromptToggleButtonValue _pickNominal;
        [Property(Group.None, intersectable: true, 10, "CapsuleToggleLabelLeft")]
        public PromptToggleButtonValue PickNominal
        {
            get
            {
                if (_pickNominal == null)
                {
                    _pickNominal = new PromptToggleButtonValue(
                        () => _facade?.PromptingManager,
                        () => Strings.Nominal,
                        () => GetInputToyName(Toy.GetInputNominals()),
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Stretch)
                    {
                        DataSource = () => _inPickNominalPrompt,
                        StateChanged = (bool state) =>
                        {
                            // The setter asks the facade for a refresh, and the next line also
                            // refreshes the button's processor directly.
                            InPickNominalPrompt = state;
                            PickNominal.ProcessorRefresh();
                        },
                        Workflow = () =>
                        {
                            // The step gets the analysis through a lambda, so it reads Toy when it
                            // runs, not when the workflow is built.
                            var setNominalStep = new SelectCrossSectionNominalStep(() => Toy, false);
                            return new PromptWorkflow(_facade, setNominalStep.YieldList(), () => Strings.Set_Cross_Section_Nominal);
                        }
                    };
                }

                return _pickNominal;
            }
        }

        private PromptInputsWrapper _actualInputs;
        [Property(Group.None, intersectable: true, 20, "WrappedPhysicalToyInputsDataTemplateWithoutXYZ")]
        public PromptInputsWrapper ActualInputs => _actualInputs ?? (_actualInputs = GetPromptInputsWrapper(new List<Toy> { Toy }));

        private EditLinearToleranceBindable _editTolerance;
        [Composite(CompositeGroup.ComparisonSummary, "ToleranceLabelLeft", 30, true)]
        [Drillable(Group.None)]
        public EditLinearToleranceBindable EditMaxTolerance => _editTolerance ?? (_editTolerance = new EditLinearToleranceBindable(_facade, EditToleranceHelper.GetLinearToleranceHelper(Toy.GetViewModel<IHaveLinearToleranceValue>())));

        private LengthValue _sectionThickness;
        [Property(Group.None, intersectable: true, 40, "TextEntryLabelLeft")]
        public LengthValue SectionThickness => _sectionThickness ?? (_sectionThickness = new LengthValue(() => _facade, () => Strings.Section_Thickness)
        {
            DataSource = () => Settings.SectionThickness,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Settings, nameof(Settings.SectionThickness), _sectionThickness.BuildingValue, Toy)
        });

        private LengthValue _sectionVoxelSize;
        [Property(Group.None, intersectable: true, 45, "TextEntryLabelLeft")]
        public LengthValue SectionVoxelSize => _sectionVoxelSize ?? (_sectionVoxelSize = new LengthValue(() => _facade, () => Strings.Voxel_Size)
        {
            DataSource = () => Settings.SectionVoxelSize,
            MinValue = 0,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Settings, nameof(Settings.SectionVoxelSize), _sectionVoxelSize.BuildingValue, Toy)
        });

        private IntValue _maxPointCount;
        [Property(Group.None, intersectable: true, 50, "TextEntryLabelLeft")]
        public IntValue MaxPointCount => _maxPointCount ?? (_maxPointCount = new IntValue(() => _facade, () => Strings.Max_Point_Count)
        {
            DataSource = () => Toy.Settings.MaxPointCountPerSection,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Toy.Settings, nameof(Toy.Settings.MaxPointCountPerSection), _maxPointCount.BuildingValue, Toy)
        });

        private BoolValue _isFrozen;
        [Property(Group.None, intersectable: true, 50, "BoolEntryLabelLeft")]
        public BoolValue IsFrozen => _isFrozen ?? (_isFrozen = new BoolValue(() => Strings.Frozen)
        {
            DataSource = () => !Toy.ActivelyComputed,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, Toy, nameof(Toy.ActivelyComputed), !_isFrozen.BuildingValue, Toy)
        });

        public List<ResultItemBindable> InputList
        {
            get
            {
                // Each call wraps the results in new ResultItemBindable instances and drops
                // results whose SectionCut is disconnected; a null Results gives a null list, not
                // an empty one.
                var inputs = Toy.Results;
                return inputs?.Select(c => new ResultItemBindable(c, _facade, _isOutsideTolerance)).
                    Where(r => r.SectionCut.IsDisconnected() == false).ToList();
            }
        }

        private CollectionValue<ResultItemBindable> _cutToys;
        [Property(Group.CrossSections, intersectable: false, 0, Composite = CompositeGroup.CrossSectionFitResults)]
        public CollectionValue<ResultItemBindable> CutToys
        {
            get
            {
                if (_cutToys == null)
                {
                    // Defers to InputList, so the collection rebuilds its items from the current
                    // results whenever it asks for them.
                    Func<List<ResultItemBindable>> listSource = ()
                        => { return InputList; };

                    // The first selection is the first connected result, or null when there are no
                    // results or Results is null.
                    _selectedCutToy = listSource()?.FirstOrDefault();
                    _cutToys = new CollectionValue<ResultItemBindable>(listSource, () => { return _selectedCutToy; }, true, Strings.Cuts);
                    // The collection stays hidden while the list is null or empty.
                    _cutToys.VisibilityCheck = () =>
                    {
                        var toys = listSource();
                        return toys != null && toys.Any();
                    };
                    _cutToys.OnUserChanged = () =>
                    {
                        // The as cast leaves the selection null if the chosen item is not a
                        // ResultItemBindable. Both dependent buttons are then refreshed because
                        // their enabled checks read this field.
                        _selectedCutToy = _cutToys.SelectedItem as ResultItemBindable;
                        _facade.RequestRefresh(ViewSelectedSectionCut);
                        _facade.RequestRefresh(OnMakeCopies);
                        // No command is returned; the change is held only in _selectedCutToy.
                        return null;
                    };
                }

                return _cutToys;
            }
        }

        private ButtonValue _viewSelectedSectionCut;
        [Property(Group.CrossSections, intersectable: false, 0, Composite = CompositeGroup.CrossSectionFitResults)]
        public ButtonValue ViewSelectedSectionCut
        {
            get
            {
                if (_viewSelectedSectionCut == null)
                {
                    _viewSelectedSectionCut = new ButtonValue(
                        () => Strings.ViewSelectedCrossSectionTooltip,
                        () => Strings.ViewSelectedCrossSectionTooltip,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left);
                    _viewSelectedSectionCut.OnUserClicked = () =>
                    {
                        // Uses the collection's current selection and falls back to the first
                        // connected result when nothing is selected.
                        var cut = _cutToys.CurrentSelection?.SectionCut;
                        if (cut == null)
                        {
                            cut = InputList.FirstOrDefault()?.SectionCut;
                        }

                        if (cut != null)
                        {
                            // Opens the cut view by invoking the click handler of the cut's
                            // ShowCutView; nothing happens if the cut has no such view model.
                            cut.GetViewModel<CrossSectionCutToyViewModel>()?.ShowCutView.OnUserClicked.Invoke();
                        }

                        return null;
                    };
                    _viewSelectedSectionCut.EnabledCheck = () =>
                    {
                        // Enabled only while a selected cut exists and reports CutIsValid; a null
                        // selection gives false.
                        return SelectedCut?.CutIsValid ?? false;
                    };
                }

                return _viewSelectedSectionCut;
            }
        }

        private PromptToggleButtonValue _onMakeCopies;
        [Property(Group.CrossSections, intersectable: false, 0, Composite = CompositeGroup.CrossSectionFitResults)]
        public PromptToggleButtonValue OnMakeCopies
        {
            get
            {
                if (_onMakeCopies == null)
                {
                    _onMakeCopies = new PromptToggleButtonValue(
                        () => _facade.PromptingManager,
                        () => Strings.MakeOffsetCopiesTooltip,
                        () => Strings.MakeOffsetCopiesTooltip,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        Workflow = () =>
                        {
                            // Copies are made from the plane of the selected result; the
                            // EnabledCheck below keeps the button disabled while no result is
                            // selected.
                            var makeCopiesWindow = new OpenMakeCopiesDialogStep(_selectedCutToy.ResultPlane, Toy);
                            return new PromptWorkflow(_facade, makeCopiesWindow);
                        },
                        EnabledCheck = () =>
                        {
                            return _selectedCutToy != null;
                        }
                    };
                }

                return _onMakeCopies;
            }
        }

        private PromptToggleButtonValue _onCreateSections;
        [Property(Group.CrossSections, intersectable: false, 0, Composite = CompositeGroup.CrossSectionFitResults)]
        public PromptToggleButtonValue OnCreateSections
        {
            get
            {
                if (_onCreateSections == null)
                {
                    _onCreateSections = new PromptToggleButtonValue(
                        () => _facade.PromptingManager,
                        () => Strings.AddNewCutPlanesTooltip,
                        () => Strings.AddNewCutPlanesTooltip,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        Workflow = () =>
                        {
                            // New cut planes are built from the analysis as a whole, so this
                            // button has no enabled check tied to the selection.
                            var makeCopiesWindow = new OpenMakeNewOffsetPlanes(Toy);
                            return new PromptWorkflow(_facade, makeCopiesWindow);
                        }
                    };
                }

                return _onCreateSections;
            }
        }

        private PromptToggleButtonValue _addInputs;
        [Property(Group.CrossSections, intersectable: false, 0, Composite = CompositeGroup.CrossSectionFitResults)]
        public PromptToggleButtonValue AddInputs
        {
            get
            {
                if (_addInputs == null)
                {
                    _addInputs = new PromptToggleButtonValue(
                        () => _facade?.PromptingManager,
                        () => Strings.Add_Inputs,
                        () => Strings.Add_Inputs,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Stretch)
                    {
                        Workflow = () =>
                        {
                            // Like the nominal step, the analysis is passed as a lambda so the
                            // step reads Toy when it runs.
                            var addPlanes = new AddPlanesToCrossSectionStep(() => Toy);
                            return new PromptWorkflow(_facade, addPlanes.YieldList(), () => Strings.Add_Cross_Section_Cut);
                        }
                    };
                }

                return _addInputs;
            }
        }

        [Property(Group.Vectors, intersectable: true, 10, PreferedTemplate = "UpDownLabelLeft")]
        public IIterativeValue WiskerMagnification => Toy.GetViewModel<CrossSectionAnalysisToyViewModel>(_facade)?.VectorGroupBindable?.VectorMagnificationDisplay;


        [Property(Group.Vectors, intersectable: true, 30, PreferedTemplate = "ToyLengthValueSlider")]
        public IIterativeValue LineThicknessDisplay => Toy.GetViewModel<CrossSectionAnalysisToyViewModel>(_facade)?.VectorGroupBindable?.LineThicknessDisplay;

        public bool InPickNominalPrompt
        {
            get => _inPickNominalPrompt;
            set
            {
                _inPickNominalPrompt = value;
                // Reading PickNominal here builds the button if it does not exist yet, so the
                // refresh always has a target.
                _facade.RequestRefresh(PickNominal);
            }
        }

        /// <summary>
        /// Returns an empty string for a null input and otherwise switches on the count: 1 gives
        /// the item's name, n &gt; 1 gives "n items", and 0 falls to the default pick placeholder.
        /// </summary>
        private string GetInputToyName(IEnumerable<Toy> toysInInput)
        {
            if (toysInInput == null)
            {
                return "";
            }

            var list = toysInInput.ToList();
            var count = list.Count();
            switch (count)
            {
                case 1:
                    return list.First().Name;
                case int n when n > 1:
                    return $"{n} items";
                default:
                    return Strings.Pick___;
            }
        }

        /// <summary>
        /// The as cast gives null when the looked-up toy is not an InputBucket, and each later
        /// lookup then yields null. The name of the first CloudBundle descendant is preferred, then
        /// the first CloudToy, and otherwise the pick placeholder.
        /// </summary>
        private string GetParentCloudBundleName()
        {
            var parentList = (Toy?.GetPrescribedChildsToy(3) as InputBucket);
            var cloudBundle = parentList?.GetSpecificDescendentToys<CloudBundle>().FirstOrDefault();
            if (cloudBundle != null)
            {
                return cloudBundle.Name;
            }

            var cloud = parentList?.GetSpecificDescendentToys<CloudToy>().FirstOrDefault();
            if (cloud != null)
            {
                return cloud.Name;
            }

            return Strings.Pick___;
        }

        /// <summary>
        /// Keeps only the CrossSectionAnalysis items. The wrapper receives each one's measurement
        /// input bucket as a lazy LINQ sequence, evaluated when enumerated, and a single
        /// AddActualsForCrossSectionStep over the filtered list.
        /// </summary>
        public PromptInputsWrapper GetPromptInputsWrapper(List<Toy> toys)
        {
            var crossSectionToys = toys.OfType<CrossSectionAnalysis>().ToList();
            return new PromptInputsWrapper(_facade, crossSectionToys.Select(c => c.GetMeasurementInputBucket()), new List<IPromptStep> { new AddActualsForCrossSectionStep(() => crossSectionToys) }, () => Strings.Actual, () => Strings.Set_Cross_Section_Actual);
        }

        /// <summary>
        /// Returns the analysis this bindable was built for, the same instance as the Toy property.
        /// </summary>
        public Toy GetToy() => Toy;
    }
}
