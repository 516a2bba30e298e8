/*
 * Tracks how a callout cubby is shown: label only, collapsed, normal or extended. The state is
 * exposed both as a selectable property and as a command that steps to the next state. The private
 * _actualExpansionState is what both read. It is set from the data on first setup, by
 * SetViewExpanded, by the copy constructor or by deserialization. User choices don't write the
 * field directly; they build a SetCalloutExpansionStateCommand carrying the chosen state. Which
 * states are offered and which comes next follow the callout data's HasCalloutData and
 * HasExpandedCalloutData flags.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Facade
{
    [Serializable]
    public class CalloutCubbyViewModel : CubbyViewModel
    {
        /// <summary>
        /// The state the view actually uses; it is serialized under the name of ExpansionState and
        /// read by every accessor and lambda below.
        /// </summary>
        CalloutExpansionState _actualExpansionState;
        /// <summary>
        /// Created on first read of ExpansionState and cached afterwards.
        /// </summary>
        private SelectableValue<CalloutExpansionState> _expansionState;

        /// <summary>
        /// Deserialization restores only the actual state; the selector is built again lazily on
        /// its next read.
        /// </summary>
        protected CalloutCubbyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue(nameof(ExpansionState), out _actualExpansionState);                            

        }

        /// <summary>
        /// Writes the actual state under the ExpansionState key, which the deserialization
        /// constructor reads back, then lets the base add its own values.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(ExpansionState), _actualExpansionState);

            base.GetObjectData(info, context);
        }

        public CalloutCubbyViewModel() { }

        public CalloutCubbyViewModel(IFacade facade) : base(facade) { }
        /// <summary>
        /// This will be correct unless the <see cref="TemplateToyViewModel"/> is not a valid type.
        /// </summary>
        public CalloutToyViewModelBase CalloutToyViewModel => (CalloutToyViewModelBase) ToyViewModel;

        /// <summary>
        /// Copy constructor: carries over the actual state but not the cached selector, which is
        /// built anew on demand.
        /// </summary>
        public CalloutCubbyViewModel(CalloutCubbyViewModel source) : base(source)
        {
            _actualExpansionState = source.ActualExpansionState;
        }

        /// <summary>
        /// Converting from a plain cubby leaves the state field at its default value.
        /// </summary>
        public CalloutCubbyViewModel(CubbyViewModel source) : base(source)
        {
        }
        /// <summary>
        /// Regional value toys start collapsed at once. Other toys get their state later, in the
        /// callback passed to Facade.OnToyWrapped. That callback picks LabelOnly when
        /// HasCalloutData is false and Normal otherwise, including when DataVM or CalloutInfo is
        /// null.
        /// </summary>
        public void SetupInitialViewExpanded()
        {
            if (ToyViewModel is CalloutRegionalValueToyViewModel)
            {
                _actualExpansionState = CalloutExpansionState.Collapsed;
                return;
            }

            Facade.OnToyWrapped(CalloutToyViewModel.DataToy
                , (dataVm) => { _actualExpansionState = CalloutToyViewModel.DataVM?.CalloutInfo?.HasCalloutData == false ? CalloutExpansionState.LabelOnly : CalloutExpansionState.Normal; }
            );
        }

        /// <summary>
        /// Cycles the state: LabelOnly stays LabelOnly and Collapsed goes to Normal. Normal goes to
        /// Extended only with non-null data that has expanded callout data; every other case falls
        /// back to Collapsed. Example: Normal with HasExpandedCalloutData false gives Collapsed,
        /// and Extended always gives Collapsed.
        /// </summary>
        public static CalloutExpansionState NextExpansionStateAvailable(CalloutExpansionState current, ICalloutProvider data)
        {
            if (current == CalloutExpansionState.LabelOnly) { return CalloutExpansionState.LabelOnly; }
            if (current == CalloutExpansionState.Collapsed) return CalloutExpansionState.Normal;
            if (current == CalloutExpansionState.Normal && data != null)
            {
                if (data.CalloutInfo?.HasExpandedCalloutData == true) return CalloutExpansionState.Extended;
            }

            return CalloutExpansionState.Collapsed;
        }

        /// <summary>
        /// Lists the states a user can pick: LabelOnly alone when HasCalloutData is false,
        /// otherwise Collapsed and Normal, with Extended appended when expanded data exists. Null
        /// data or CalloutInfo counts as having callout data, giving Collapsed and Normal.
        /// </summary>
        public static IEnumerable<CalloutExpansionState> AllExpansionStatesAvailable(ICalloutProvider data)
        {
            List<CalloutExpansionState> returnValue = new List<CalloutExpansionState>();
            // Comparing with false keeps a null chain out of this branch.
            if (data?.CalloutInfo?.HasCalloutData == false)
            {
                returnValue.Add(CalloutExpansionState.LabelOnly);
            }
            else
            {
                returnValue.Add(CalloutExpansionState.Collapsed);
                returnValue.Add(CalloutExpansionState.Normal);
            }

            if (data?.CalloutInfo?.HasExpandedCalloutData == true )
            {
                returnValue.Add(CalloutExpansionState.Extended);
            }
            return returnValue;
        }

        public CalloutExpansionState ActualExpansionState
        {
            get { return _actualExpansionState; }
        }

        /// <summary>
        /// Shown with the SelectableValueLabelLeft template; built on first read by
        /// BuildExpansionState and cached in _expansionState.
        /// </summary>
        [Property(Group.None, (true), MappingConstants.DefaultPriority, PreferedTemplate = "SelectableValueLabelLeft")]
        public SelectableValue<CalloutExpansionState> ExpansionState
        {
            get
            {
                return _expansionState
                       ?? (_expansionState = BuildExpansionState());
            }
        }
        // This is pulled out so that it can be called if our data changes, ie, we switch between zero value and not.
        public SelectableValue<CalloutExpansionState> BuildExpansionState()
        {
            // The arguments are lambdas, so the available states and the current selection are
            // read fresh from the data and the field on each evaluation, not captured now.
            var returnValue = new SelectableValue<CalloutExpansionState>(false
                , () => AllExpansionStatesAvailable(CalloutToyViewModel.DataVM)
                , () => _actualExpansionState
                , () => Strings.Expansion_State
            );
            // Hidden while LabelOnly is the actual state.
            returnValue.VisibilityCheck = ()=>_actualExpansionState != CalloutExpansionState.LabelOnly;
            // A user selection produces a SetCalloutExpansionStateCommand for this cubby with the
            // selected state instead of writing the field here.
            returnValue.OnUserChanged = () => new SetCalloutExpansionStateCommand(Facade, Cubby.Yield(),
                returnValue.CurrentSelection);
            return returnValue;
        }

        /// <summary>
        /// Created on first read of IncrementExpandedState.
        /// </summary>
        ICommand _incrementExpandedState;

        /// <summary>
        /// Runs a SetCalloutExpansionStateCommand with the state NextExpansionStateAvailable picks
        /// after the current one.
        /// </summary>
        public ICommand IncrementExpandedState => _incrementExpandedState
                                                 ?? (_incrementExpandedState = new DelegateCommand(() =>
                                                 {
                                                     new SetCalloutExpansionStateCommand(Facade, Cubby.Yield(),
                                                         NextExpansionStateAvailable(_actualExpansionState,
                                                             CalloutToyViewModel.DataVM)).Run();
                                                 }));

        /// <summary>
        /// Clamps the requested state to what the data allows. No callout data forces LabelOnly,
        /// and Extended without expanded data drops to Normal; a null data chain leaves the request
        /// as is. Example: Extended with HasCalloutData true and HasExpandedCalloutData false
        /// becomes Normal.
        /// </summary>
        public void SetViewExpanded(CalloutExpansionState state)
        {
            if ((CalloutToyViewModel.DataVM?.CalloutInfo?.HasCalloutData == false))
            {
                state = CalloutExpansionState.LabelOnly;
            }
            else if (state == CalloutExpansionState.Extended
                     && CalloutToyViewModel.DataVM?.CalloutInfo?.HasExpandedCalloutData == false)
                state = CalloutExpansionState.Normal;
            _actualExpansionState = state;
            // Asks the facade to refresh the selector so its shown selection follows the new field
            // value.
            Facade.RequestRefresh(ExpansionState);
        }
    }
}
