/*
 * Shows the first and last inputs of a dimension and offers prompts to pick new endpoints for
 * linear or angular dimensions. The input names are read fresh from the construction's input
 * bucket on every access, which is why ProcessorRefresh raises change notifications for them. Each
 * pick button is built once. When triggered, it assembles prompt steps from the matching user
 * action into a workflow for the construction returned by its Data delegate.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands.DimensionUserActions;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;

using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;
namespace UI.BusinessLogic.Bindables
{
    public class DimensionInputsBindable : RefreshableVmBase
    {
        private readonly Construction _toy;
        private PromptToggleButtonValue _pickLinearDimensionInputs;
        private PromptToggleButtonValue _pickAngularDimensionInputs;
        private readonly IFacade _facade;

        public DimensionInputsBindable(Construction toy, IFacade facade)
        {
            _facade = facade;
            _toy = toy;
        }

        /// <summary>
        /// Returns null when there is no input bucket, when the bucket has no children, or when the
        /// first child's toy has no view model. Otherwise it returns that view model's Name.
        /// </summary>
        [Property(Intersectable = false, Composite = CompositeGroup.DimensionInputs)]
        public ITextValue BeginName
        {
            get
            {
                var bucket = this._toy.GetInputBucket();
                if (bucket == null)
                {
                    return null;
                }

                var child = bucket.Children.FirstOrDefault();
                return child?.GetToy().GetViewModel(this._facade)?.Name;
            }
        }

        /// <summary>
        /// Same lookup as BeginName but on the last child, so a bucket with exactly one child gives
        /// the same name for both ends.
        /// </summary>
        [Property(Intersectable = false, Composite = CompositeGroup.DimensionInputs)]
        public ITextValue EndName
        {
            get
            {
                var bucket = this._toy.GetInputBucket();
                if (bucket == null)
                {
                    return null;
                }

                var child = bucket.Children.LastOrDefault();
                return child?.GetToy().GetViewModel(this._facade)?.Name;
            }
        }

        [Property(Composite = CompositeGroup.DimensionInputs)]
        public PromptToggleButtonValue PickLinearDimensionInputsButton
        {
            get
            {
                return _pickLinearDimensionInputs ?? (_pickLinearDimensionInputs = new PromptToggleButtonValue(() => _facade?.PromptingManager,
                                                                                () => Strings.Endpoints,
                                                                                () => Strings.Pick___,
                                                                                DisplayPropertyTooltip.None,
                                                                                horizontalAlignment: HorizontalAlignment.Center)
                {
                    Workflow = () =>
                    {
                        // The list starts empty and AddInputSteps fills it through the ref
                        // argument. The constructions are passed as a delegate rather than
                        // evaluated here.
                        List<IPromptStep> promptSteps = new List<IPromptStep>();
                        AddLinearDimensionUserAction.AddInputSteps(() => _pickLinearDimensionInputs.Data().OfType<Construction>(), ref promptSteps, true, false);
                        return new PromptWorkflow(_facade, promptSteps, () => Strings.Set_Dimension_Endpoints);
                    },
                    Data = () => _toy.Yield()
                });
            }
        }

        [Property(Composite = CompositeGroup.DimensionInputs)]
        public PromptToggleButtonValue PickAngularDimensionInputsButton
        {
            get
            {
                return _pickAngularDimensionInputs ?? (_pickAngularDimensionInputs = new PromptToggleButtonValue(() => _facade?.PromptingManager,
                                                                                () => Strings.Endpoints,
                                                                                () => Strings.Pick,
                                                                                DisplayPropertyTooltip.None,
                                                                                horizontalAlignment: HorizontalAlignment.Center)
                {
                    Workflow = () =>
                    {
                        List<IPromptStep> promptSteps = new List<IPromptStep>();
                        // Mirrors the linear button but takes its steps from the angular user
                        // action, which is given one flag fewer.
                        AddAngularDimensionUserAction.AddInputSteps(() => _pickAngularDimensionInputs.Data().OfType<Construction>(), ref promptSteps, true);
                        // Both buttons share the same workflow title, so only the collected steps
                        // tell the two picks apart.
                        return new PromptWorkflow(_facade, promptSteps, () => Strings.Set_Dimension_Endpoints);
                    },
                    Data = () => _toy.Yield()
                });
            }
        }

        /// <summary>
        /// Notifies BeginName and EndName before the base refresh, since both are computed on each
        /// read and have no cached value to update.
        /// </summary>
        public override void ProcessorRefresh()
        {
            RaisePropertyChanged(nameof(BeginName));
            RaisePropertyChanged(nameof(EndName));
            base.ProcessorRefresh();
        }

    }
}
