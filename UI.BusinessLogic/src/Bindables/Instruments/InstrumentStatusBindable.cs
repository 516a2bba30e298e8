/*
 * Turns an InstrumentState into a localized status message and three target-search buttons for one
 * instrument. SetCurrentState stores the state through a private setter, which acts only on a real
 * change: it picks the message, raises CurrentState and asks the facade's pane manager to redraw
 * the instrument view model. SetCurrentState then calls ProcessorRefresh so the buttons run their
 * visibility checks again. The instrument view model, its live view model and the live instrument
 * are looked up again on each access, so every button lambda works on whatever is current when it
 * is clicked or checked. Button clicks hand the blocking live-instrument calls to the thread pool
 * and return null instead of a command.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.Interface;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Interfaces.InstrumentInterfaces;
using UI.Localization;
using UI.Interfaces.Attributes;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// Shows the instrument's state as a message and offers buttons to start or cancel target
    /// searches.
    /// </summary>
    public class InstrumentStatusBindable : RefreshableVmBase
    {
        /// <summary>
        /// Used to look up the instrument's view model and, on a state change, to reach the
        /// building and the graphics pane manager.
        /// </summary>
        private readonly IFacade _facade;
        private readonly Instrument _instrument;
        private string _currentStatusMsg;
        private ButtonValue _startSearchForTargetDisplayProperty;
        private ButtonValue _cancelSearchForTarget;
        private ButtonValue _cancelWaitingForTarget;
        /// <summary>
        /// Starts at the enum's default value, so a first SetCurrentState with that value changes
        /// nothing and leaves CurrentStatusMsg null until another state arrives.
        /// </summary>
        private InstrumentState _currentState;

        /// <summary>
        /// The view models are looked up again on every access and may be null before the
        /// instrument has a view model.
        /// </summary>
        private InstrumentToyViewModel InstrumentVm => _instrument.GetViewModel<InstrumentToyViewModel>(_facade);

        /// <summary>
        /// Null when the instrument has no view model yet, and the ?. passes that null on to
        /// LiveInstrument.
        /// </summary>
        private LiveInstrumentViewModel LiveInstrumentVm => InstrumentVm?.LiveInstrumentVM;

        private LiveInstrumentInterface LiveInstrument => LiveInstrumentVm?.LiveInstrument;


        /// <summary>
        /// Only stores its arguments; each button is built on its first read.
        /// </summary>
        public InstrumentStatusBindable(IFacade facade, Instrument instrument)
        {
            _facade = facade;
            _instrument = instrument;
        }

        /// <summary>
        /// The state is set before the refresh so the button visibility checks read the new value.
        /// </summary>
        public void SetCurrentState(InstrumentState state)
        {
            CurrentState = state;
            // Runs even when the setter ignored a repeated state, so button visibility is checked
            // again on every call.
            ProcessorRefresh();
        }

        public InstrumentState CurrentState
        {
            get { return _currentState; }
            // Private, so in this class the state only changes through SetCurrentState, which also
            // refreshes the buttons.
            private set
            {
                // Setting the same state again does nothing, so no message change or redraw
                // happens.
                if ( value == _currentState )
                    return;
                _currentState = value;
                // A state not listed below keeps the previous message.
                if ( value == InstrumentState.Normal )
                {
                    // For example, a move from Normal to Measuring sets the Measuring text here,
                    // and CurrentStatusMsg raises its own change before CurrentState is raised
                    // below.
                    CurrentStatusMsg = Strings.Ready;
                }
                else if ( value == InstrumentState.Measuring )
                {
                    CurrentStatusMsg = Strings.Measuring___;
                }
                else if ( value == InstrumentState.Driving )
                {
                    CurrentStatusMsg = Strings.Driving___;
                }
                else if ( value == InstrumentState.NotReady )
                {
                    CurrentStatusMsg = Strings.Not_Ready;
                }
                else if ( value == InstrumentState.Searching )
                {
                    CurrentStatusMsg = Strings.Searching___;
                }
                else if ( value == InstrumentState.WaitingForMove )
                {
                    CurrentStatusMsg = Strings.Waiting_For_Move___;
                }
                else if ( value == InstrumentState.WaitingForStable )
                {
                    CurrentStatusMsg = Strings.Waiting_For_Stable___;
                }
                else if ( value == InstrumentState.ChangingFace )
                {
                    CurrentStatusMsg = Strings.Changing_Face___;
                }
                else if ( value == InstrumentState.WaitingForTarget )
                {
                    CurrentStatusMsg = Strings.Waiting_For_Target___;
                }
                // Raised after the message, so listeners of CurrentState already find the matching
                // CurrentStatusMsg.
                RaisePropertyChanged(nameof(CurrentState));

                // send Live graphics updates
                var building = _facade.Building;
                // Redraws only while the facade has a building loaded.
                if ( building != null )
                {
                    // A null pane manager skips the redraw; the 999 argument is the same one the
                    // instrument graphics queue passes.
                    _facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(InstrumentVm.Yield(), 999);
                }
            }
        }

        public string CurrentStatusMsg
        {
            get { return _currentStatusMsg; }
            private set
            {
                if ( _currentStatusMsg == value )
                    return;
                _currentStatusMsg = value;
                // Raised only when the text really changes, for example from Searching to Ready
                // but not from Ready to Ready.
                RaisePropertyChanged(nameof(CurrentStatusMsg));
            }
        }

        /// <summary>
        /// The instance is created once and reused; its lambdas read LiveInstrument and
        /// CurrentState when they run, not when they were built.
        /// </summary>
        [Refreshable]
        public ButtonValue StartSearchForTargetDisplayProperty
        {
            get
            {
                if (_startSearchForTargetDisplayProperty == null)
                {
                    // The button name is fixed; the two cancel buttons below are built the same
                    // way under their own names.
                    _startSearchForTargetDisplayProperty = new ButtonValue(() => "StartSearchForTargetButton", () => null, DisplayPropertyTooltip.None, HorizontalAlignment.Center);
                    // Returns null, so no command is placed in the undo system.
                    _startSearchForTargetDisplayProperty.OnUserClicked = () =>
                                                                             {
                                                                                 // The profile is read once, at click time, and
                                                                                 // captured, so a profile changed during the search
                                                                                 // does not affect it.
                                                                                 var acq = LiveInstrument.TargetSearchProfile;

                                                                                 // The button is only visible when a search profile
                                                                                 // exists, so reaching here without one means the
                                                                                 // state changed after it was shown.
                                                                                 if ( acq == null )
                                                                                     throw new InvalidOperationException("Button should not be enabled to do this action if no search parameters!");
                                                                                
                                                                                 // The search blocks, so it runs off the UI thread
                                                                                 // while a status dialog stays open until it ends.
                                                                                 Task.Run(() =>
                                                                                              {
                                                                                                  using (var block = new StatusDialogViewModel(null, new StatusUpdater(Strings.TargetSearch, Strings.Searching___, null, true)))
                                                                                                  {
                                                                                                      // Cancelling the dialog stops the search and closes
                                                                                                      // the dialog; it is disposed when DoTargetSearch
                                                                                                      // returns.
                                                                                                      block.ConsumerCancelResponse += () =>
                                                                                                                                      {
                                                                                                                                          LiveInstrument.CancelSearchForTarget();
                                                                                                                                          block.Completed();
                                                                                                                                      };
                                                                                                                                  
                                                                                                      // The task is not awaited, so the click handler has
                                                                                                      // already returned null by the time the search
                                                                                                      // starts or ends.
                                                                                                      LiveInstrument.DoTargetSearch(acq);
                                                                                                  }
                                                                                              });
                                                                                 return null;
                                                                             };
                    // Visible only when not ready and a search profile is set; a missing live
                    // instrument hides it.
                    _startSearchForTargetDisplayProperty.VisibilityCheck = () => CurrentState == InstrumentState.NotReady && LiveInstrument?.TargetSearchProfile!= null;
                }
                // Every read returns the same instance, so the handlers attached above stay in
                // place.
                return _startSearchForTargetDisplayProperty;
            }
        }

        /// <summary>
        /// A new command is built on every read; it looks up the live view model only when executed
        /// and awaits the profile dialog's task.
        /// </summary>
        public ICommand ConfigureSearchParameters
        {
            get
            {
                return new AsyncDelegateCommand(async (_) =>
                                                    {
                                                        await LiveInstrumentVm.TargSearchProfileBind.ShowDialog();
                                                    });

            }
        }

        [Refreshable]
        public ButtonValue CancelSearchForTarget
        {
            get
            {
                if ( _cancelSearchForTarget == null )
                {
                    // Built only on first read, like the start button.
                    _cancelSearchForTarget = new ButtonValue(() => "CancelSearchForTargetButton", () => null, DisplayPropertyTooltip.None, HorizontalAlignment.Center);

                    _cancelSearchForTarget.OnUserClicked = () =>
                                                               {
                                                                   // The cancel call runs on the thread pool, so the
                                                                   // click returns at once without waiting for the
                                                                   // instrument.
                                                                   Task.Run(() => LiveInstrument.CancelSearchForTarget());
                                                                   return null;
                                                               };
                    // Unlike the start button, LiveInstrument is not null-checked here.
                    _cancelSearchForTarget.VisibilityCheck = () => CurrentState == InstrumentState.Searching && LiveInstrument.CanSearchForProbe;
                }
                return _cancelSearchForTarget;
            }
        }

        [Refreshable]
        public ButtonValue CancelWaitingForTarget
        {
            get
            {
                if ( _cancelWaitingForTarget == null )
                {
                    // Mirrors CancelSearchForTarget, but is tied to the WaitingForTarget state and
                    // the drive-to-point capability.
                    _cancelWaitingForTarget = new ButtonValue(() => "CancelWaitingForTargetButton", () => null, DisplayPropertyTooltip.None, HorizontalAlignment.Center);

                    _cancelWaitingForTarget.OnUserClicked = () =>
                                                                {
                                                                    // As with the other cancel, the call is not awaited
                                                                    // and the handler returns null at once.
                                                                    Task.Run(() => LiveInstrument.CancelWaitingForTarget());
                                                                    return null;
                                                                };
                    // Shown only while waiting for a target on an instrument that can drive to a
                    // point.
                    _cancelWaitingForTarget.VisibilityCheck = () => CurrentState == InstrumentState.WaitingForTarget && LiveInstrument.CanDriveToPoint;
                }
                return _cancelWaitingForTarget;
            }
        }
    }
}
