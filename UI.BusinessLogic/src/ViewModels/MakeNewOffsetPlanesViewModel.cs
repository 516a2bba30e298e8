/*
 * Builds the seed plane for section cuts and hands it to the inherited offset-copy preview. The
 * seed comes from one of two sources. It is either a copy of the building's working frame with its
 * axes permuted to the chosen PlaneDirection, or the transform of a plane picked from CAD through
 * a prompt workflow. In both cases it is then shifted along its own Z axis by the starting offset.
 * Every input change runs ProcessorRefresh, which rebuilds the seed through UpdateSeedPlane and
 * passes it to SetToy, so the preview follows the latest seed.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Attributes;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public class MakeNewOffsetPlanesViewModel : MakeOffsetCopiesViewModel
    {
        private NTransform _referenceTransform;
        private double _startingOffset;
        private LengthValue _startingOffsetDisplay;

        public override string Title => Strings.MakeSectionCuts;

        // Plane extracted from CAD, used as the seed when seeding from CAD.
        private PlaneToy _extractedPlane;

        /// <summary>
        /// Builds a seed at once so the preview reflects the current options when the dialog opens;
        /// _startingOffset is still 0 here, so the initial shift is zero.
        /// </summary>
        public MakeNewOffsetPlanesViewModel(Cubby destinationParentCubby) :
            base(destinationParentCubby, prototypeIsFirstCopy: true)
        {
            UpdateSeedPlane();
        }

        private void UpdateSeedPlane()
        {
            // set the prototype to null if from CAD and no plane is extracted.
            // This prevents the ViewModel from updating the copies and selecting the dummy plane.
            if (InFromCAD && _extractedPlane == null)
            {
                // Clearing the toy also empties the sketch and disables Apply in the base class,
                // because Apply requires a non-null prototype.
                SetToy(null);
                return;
            }

            // The reference transform stores the original plane transform, so it can be reused when the user changes the offset.
            _referenceTransform = InFromCAD ? _extractedPlane.Transform : Facade.Building.Converter.WorkingFrame.MakeCopy();
            var referencePlane = new PlaneToy { Name = Strings.Cut_Plane };
            var newTransform = _referenceTransform.MakeCopy();
            referencePlane.Transform = newTransform;
            // Rotate the axes when the seed is not taken from CAD.
            if (!InFromCAD)
                RotatePlaneAxis(ref referencePlane, SelectedDirection);
            // Take the user input offset into account, shift the zero position along the new Z-axis.
            // Match the sign of the cut offset and the offsetting orientation.
            newTransform.ShiftTranslationAlongZAxis((_reverseDirection ? -1 : 1) * _startingOffset);
            // SetToy keeps its own copy of referencePlane and rebuilds the preview from it.
            SetToy(referencePlane);
        }

        /// <summary>
        /// Reads the working frame axes and writes a cyclic permutation of them into
        /// plane.Transform, so the new Z axis is normal to the named pair: XY keeps z, XZ takes y,
        /// YZ takes x.
        /// </summary>
        private void RotatePlaneAxis(ref PlaneToy plane, PlaneDirection direction)
        {
            Facade.Building.Converter.WorkingFrame.GetAxes(out var x, out var y, out var z);
            switch (direction)
            {
                case PlaneDirection.XY:
                    plane.Transform.SetAxes(x, y, z);
                    break;
                case PlaneDirection.XZ:
                    plane.Transform.SetAxes(z, x, y);
                    break;
                case PlaneDirection.YZ:
                    plane.Transform.SetAxes(y, z, x);
                    break;
            }
        }

        /// <summary>
        /// The direction field below starts at YZ, not at the first member of this enum.
        /// </summary>
        public enum PlaneDirection
        {
            XZ, YZ, XY
        }

        private MakeNewOffsetPlanesSeedOptions _selectedOption;

        public MakeNewOffsetPlanesSeedOptions SelectedOption
        {
            get { return _selectedOption; }
            // There is no equality check, so reselecting the same option re-runs the toggle or
            // cancel and the refresh. Choosing FromCAD turns the extract toggle on, and any other
            // option cancels an active prompt; ProcessorRefresh then rebuilds the seed for the new
            // source.
            set
            {
                _selectedOption = value;
                if (InFromCAD)
                    ExtractPlane.State = true;
                else
                    Facade.PromptingManager.CancelPrompt();
                ProcessorRefresh();
            }
        }

        public bool InFromCAD => SelectedOption == MakeNewOffsetPlanesSeedOptions.FromCAD;

        private PromptToggleButtonValue _extractPlane;

        [Refreshable]
        public PromptToggleButtonValue ExtractPlane
        {
            get
            {
                if (_extractPlane == null)
                {
                    // Created once on first read. The text switches to the extracted label after a
                    // plane has been picked, and VisibilityCheck shows the button only while
                    // seeding from CAD.
                    _extractPlane = new PromptToggleButtonValue(() => Facade?.PromptingManager,
                        () => "Pick CAD",
                        () => _extractedPlane == null ? Strings.MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane__ : Strings.MakeNewOffsetPlanesViewModel_ExtractPlane_Extracted_Plane);
                    _extractPlane.Workflow = () =>
                    {
                        // Each pick replaces _extractedPlane and, while still in FromCAD, forces
                        // _reverseDirection to true, overriding the Reverse checkbox until the
                        // user changes it; returning null issues no command.
                        var pick = new ExtractFromCADFeatureOfType<PlaneToy>(planeExtracted =>
                        {
                            _extractedPlane = planeExtracted;
                            // Always offsetting the extracted plane to the opposite side.
                            if (InFromCAD)
                            {
                                _reverseDirection = true;
                            }
                            ProcessorRefresh();
                            return null;
                        });
                        return new PromptWorkflow(Facade, pick, () =>
                                Strings.MakeNewOffsetPlanesViewModel_ExtractPlane_Extract_Plane_from_CAD);
                    };
                    _extractPlane.VisibilityCheck = () => InFromCAD;
                }
                return _extractPlane;
            }
        }

        [Refreshable]
        public LengthValue StartingOffsetDisplay
        {
            get
            {
                if (_startingOffsetDisplay == null)
                {
                    _startingOffsetDisplay = new LengthValue(() => Facade, () => Strings.StartingOffset)
                    {
                        DataSource = () => _startingOffset,
                        OnUserChanged = () =>
                        {
                            // Stores the building-unit value and refreshes, which re-derives the
                            // seed with the new shift along its Z axis.
                            _startingOffset = _startingOffsetDisplay.BuildingValue;
                            ProcessorRefresh();
                            return null;
                        }
                    };
                }
                return _startingOffsetDisplay;
            }
        }

        private PlaneDirection _selectedDirection = PlaneDirection.YZ;

        public PlaneDirection SelectedDirection
        {
            get { return _selectedDirection; }
            set
            {
                // Skips the PropertyChanged and the refresh when the same direction is chosen
                // again.
                if (value == _selectedDirection) return;
                _selectedDirection = value;
                RaisePropertyChanged(nameof(SelectedDirection));
                ProcessorRefresh();
            }
        }

        public override void ProcessorRefresh()
        {
            // The base refresh first redraws the copies from the old prototype; UpdateSeedPlane
            // then calls SetToy, which redraws from the new seed, so the final sketch matches the
            // current inputs.
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(SelectedOption));
            RaisePropertyChanged(nameof(InFromCAD));
            UpdateSeedPlane();
        }

        public override bool Closing()
        {
            // Cancels a CAD pick that may still be pending before base.Closing disposes the sketch
            // pad.
            if (ExtractPlane.State)
            {
                Facade.PromptingManager.CancelPrompt();
            }
            return base.Closing();
        }
    }
}
