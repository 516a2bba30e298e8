/*
 * Presents one weighted input of an RPS alignment: a cubby whose child toy is a WeightToyVector.
 * It lazily creates bindables for the overall, X, Y and Z weight components, the measured delta
 * and a remove button. The weight toy is looked up among the cubby's children when InnerWeight is
 * first read. If none exists, one is created with weights from the alignment's degrees-of-freedom
 * evaluation, added to the building, and followed by a dirt sweep request. Errors are found in the
 * alignment's error set by matching the cubby's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Alignments;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Commands;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class RpsAlignmentInput : RefreshableVmBase
    {
        OverallComponentWrapper _overallComponent;
        ComponentWrapper _xComponent;
        ComponentWrapper _yComponent;
        ComponentWrapper _zComponent;
        DeltaLengthVectorBindable _deltaBindable;
        WeightToyVector _weightToyVector;

        ButtonValue _onRemoveFeature;
        public RpsAlignmentViewModel RpsAlignVm
        {
            get;
            private set;
        }

        public RpsAlignmentInput(Cubby cubby, RpsAlignmentViewModel align)
        {
            RpsAlignVm = align;
            CubbyWithWeight = cubby; // Set the value, but don't lazy-initialize a weight toy.
        }

        private WeightToyVector SetUpWeightToy()
        {
            if (CubbyWithWeight == null)
                return null;

            // Separate the weight toy into Overall, X, Y and Z components.
            List<WeightToyVector> toys = CubbyWithWeight.GetChildren().Select(c => c.GetToy()).OfType<WeightToyVector>().ToList();
            // More than one weight toy among the children is treated as an invalid state and
            // throws.
            if (toys != null && toys.Count > 1) throw new InvalidOperationException("Should not have more than 1 weight toy..");

            WeightToyVector weightToy = toys.FirstOrDefault();
            if (weightToy == null)
            {
                // The new toy's component weights come from evaluating degrees of freedom against
                // the alignment's frame of reference and the cubby's construction.
                FrameToy frame = RpsAlignVm.Toy.GetFrameOfReference();

                weightToy = new WeightToyVector();
                weightToy.ComponentWeights = RpsAlignmentViewModel.EvaluateDegreesOfFreedom(frame, CubbyWithWeight.GetToy() as Construction);

                IFacade facade = CubbyWithWeight.GetToy().GetViewModel(null).Facade; // We use the RawVm because this view model hasn't been built yet.
                // The new weight is named after the cubby's toy with " + weight" appended.
                facade.Building.AddWeight(CubbyWithWeight, CubbyWithWeight.GetToy().Name + " + weight", weightToy);
                facade.RequestDirtSweep();
            }


            return weightToy;
        }

        public Cubby CubbyWithWeight
        {
            get;
            private set;
        }

        [Refreshable]
        public ButtonValue OnRemoveInput
        {
            get
            {
                if (_onRemoveFeature == null)
                {
                    _onRemoveFeature = new ButtonValue(() => Strings.Remove_Feature, () => Strings.Remove_Feature);
                    // Each click reads the property again, so every removal gets a new
                    // DeleteCommand.
                    _onRemoveFeature.OnUserClicked = () => GetCommandToRemoveInput;
                    // The button is enabled only while the alignment toy is active.
                    _onRemoveFeature.EnabledCheck = () => RpsAlignVm.Toy.Active;
                }
                return _onRemoveFeature;
            }
        }

        public ICommandBase GetCommandToRemoveInput
        {
            get
            {
                // Deletes only the weight cubby, in the default deletion mode.
                return new DeleteCommand(Facade, WeightCubbyVm.Cubby.Yield(), DeletionMode.Default);
            }
        }

        IFacade Facade
        {
            get
            {
                return RpsAlignVm.Facade;
            }
        }

        public CubbyViewModel WeightCubbyVm
        {
            get
            {
                return CubbyWithWeight.GetViewModel(null); // We should use the RawVm, but since there's no BuildingValue, there can be no BuildingState.
            }
        }

        public WeightToyVector InnerWeight
        {
            get
            {
                // The first read triggers SetUpWeightToy, which may add a toy to the building. A
                // null result is not cached, so with no cubby the setup is attempted on every
                // access.
                if (_weightToyVector == null)
                    _weightToyVector = SetUpWeightToy();
                return _weightToyVector;
            }
        }


        [Refreshable]
        public DeltaLengthVectorBindable DeltaBindable
        {
            get
            {
                if (_deltaBindable == null)
                    _deltaBindable = new DeltaLengthVectorBindable(Facade,() => MyErrors?.Delta,val => RpsAlignVm.GetToleranceDouble.IsOutsideTolerance(val));
                return _deltaBindable;
            }
        }

        [Refreshable]
        private ErrorItemVec MyErrors
        {
            get
            {
                // Takes the first error whose source is this cubby's data. An error of another
                // type becomes null through the as cast.
                ErrorItem error = RpsAlignVm?.ErrorSet.ErrorSet?.ErrorList.FirstOrDefault(e => e.SourceEntity == CubbyWithWeight.Data);
                return error as ErrorItemVec;
            }
        }

        [Refreshable]
        public OverallComponentWrapper OverallComponent
        {
            get
            {
                // The overall wrapper is driven by the alignment's ShowOverallWeight and
                // ShowMagnitude settings, read on each call.
                if (_overallComponent == null)
                    _overallComponent = new OverallComponentWrapper(Facade, InnerWeight, ()=> RpsAlignVm.ShowOverallWeight.BuildingValue, ()=> RpsAlignVm.ShowMagnitude.BuildingValue);
                return _overallComponent;
            }
        }

        [Refreshable]
        public ComponentWrapper XComponent
        {
            get
            {
                if (_xComponent == null)
                    _xComponent = new ComponentWrapper(Facade, InnerWeight, () => RpsAlignVm.EnableAdvanced.BuildingValue, ComponentDirection.X);
                return _xComponent;
            }
        }

        [Refreshable]
        public ComponentWrapper YComponent
        {
            get
            {
                if (_yComponent == null)
                    _yComponent = new ComponentWrapper(Facade, InnerWeight, () => RpsAlignVm.EnableAdvanced.BuildingValue, ComponentDirection.Y);
                return _yComponent;
            }
        }

        [Refreshable]
        public ComponentWrapper ZComponent
        {
            get
            {
                if (_zComponent == null)
                    _zComponent = new ComponentWrapper(Facade, InnerWeight, () => RpsAlignVm.EnableAdvanced.BuildingValue, ComponentDirection.Z);
                return _zComponent;
            }
        }
    }
}
