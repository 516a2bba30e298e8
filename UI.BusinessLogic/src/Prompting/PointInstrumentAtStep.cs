/*
 * Lets the user pick a target and points the instrument at it, or points it at a preset point
 * without asking for input. The target can be a valid point-reducible physical object or a CAD
 * component. Both kinds are reduced to a single NVector, and a PointInstrumentCommand is run with
 * the instrument supplied by the caller. The instrument is fetched through a Func at run time, not
 * when the step is built, so every copy of the step sees the current instrument.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using GARSALIA.Graphics;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class PointInstrumentAtStep : SelectionStep
    {
        /// <summary>
        /// Resolved only when a command runs, so the instrument used is whatever the caller
        /// provides at that moment.
        /// </summary>
        private readonly Func<Instrument> _inst;
        /// <summary>
        /// Optional preset target. When it is non-null, OnBegin skips selection entirely.
        /// </summary>
        private readonly NVector _point;

        public PointInstrumentAtStep(Func<Instrument> inst, NVector point = null) : base(() => Strings.Select_Target_Point_)
        {
            _inst = inst;
            _point = point;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy shares the same instrument accessor and preset point, so it behaves
            // identically, including the automatic pointing in OnBegin.
            return new PointInstrumentAtStep(_inst, _point);
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes
        {
            get { return SelectionManager.SelectionModes.Object | SelectionManager.SelectionModes.CADComponent; }
        }

        public override SelectionModeFeatures MouseOverSelectionFeatures
        {
            get
            {
                // Starts from the base flags and turns on geometry extraction with slot search, so
                // hovering over CAD can resolve features such as slots.
                var flags = base.MouseOverSelectionFeatures;
                flags.GeomExtract = true;
                flags.GeomExtractSlotSearch = true;
                return flags;
            }
        }

        public override SelectionModeFeatures MouseClickSelectionFeatures
        {
            get
            {
                // Uses the same extraction flags as hovering, so a click resolves the same
                // geometry the user saw highlighted.
                var flags = base.MouseClickSelectionFeatures;
                flags.GeomExtract = true;
                flags.GeomExtractSlotSearch = true;
                return flags;
            }
        }

        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors
        {
            get { return AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions; }
        }

        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors
        {
            get { return AmbiguityResolutionBehavior.ProvideConstructionOutputsOnlyAsOptions; }
        }

        /// <summary>
        /// Requires all three checks to pass: a PhysicalToy, point-reducible, and Valid. OnSelected
        /// relies on the IPointReducible check when it casts without testing.
        /// </summary>
        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            var toy = toyVmCandidate.GetToy();

            var physicalToy = toy as PhysicalToy;
            if (physicalToy == null) return false;

            if (!(toy is IPointReducible)) return false;

            return physicalToy.Valid;
        }

        protected override bool IsSelectable(CadComponentSelection cadSelection)
        {
            // Every CAD component is accepted. OnSelected falls back to the picked surface point
            // when no point-reducible geometry was extracted.
            return true;
        }

        protected override object OnMouseEnter(CadComponentSelection candidate)
        {
            // Gives hover feedback by delegating to AddRPSAlignmentInputsStep, which builds a
            // marker from the candidate.
            return AddRPSAlignmentInputsStep.GenerateCadMarkerIfNotPointReducible(Facade, candidate);
        }

        protected override object OnMouseLoiter(CadComponentSelection candidate)
        {
            return AddRPSAlignmentInputsStep.GenerateCadMarkerIfNotPointReducible(Facade, candidate);
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used.
            var selectedObject = selectedObjects[0];

            NVector point;

            var toyViewModel = selectedObject as IToyViewModel;
            if (toyViewModel != null)
            {
                point = ((IPointReducible)toyViewModel.GetToy()).GetReduciblePoint();
            }
            else
            {
                var cadInfo = ((ICadComponentSelection)selectedObject).ComponentInfo;
                // Prefers extracted selection geometry, such as a circle reduced to its centre.
                // The null-conditional handles components with no extraction results.
                var toy = cadInfo.SubEntity.Entity.ExtractResults?.SelectionGeometry as IPointReducible;
                if (toy != null)
                {
                    point = toy.GetReduciblePoint();
                }
                else
                {
                    // Falls back to the raw point the user clicked on the model surface.
                    point = cadInfo.SelectedPointOnModel;
                }
            }

            await new PointInstrumentCommand(Facade, _inst(), point).Run();

            // Returning null schedules no follow-up steps.
            return null;
        }

        protected override async Task OnBegin()
        {
            if (_point != null)
            {
                // Clearing RequiresInput before completing stops the step from waiting for a
                // selection once the preset point has already been used.
                RequiresInput = false;
                await new PointInstrumentCommand(Facade, _inst(), _point).Run();
                await StepComplete(null);
            }
        }
    }
}
