/*
 * Abstract view model for a playable toy that runs a three-stage play sequence and exposes the
 * toy's editable settings to a properties panel. MasterPlay creates a MasterPlayCommand, which
 * invokes the BeforePlay, Play and AfterPlay factories and registers itself as the manager's
 * command in progress. That command can also show an instruction toast, which a timer may dismiss.
 * By default BeforePlay sets IsComputing and AfterPlay clears it, and each undo reverses that.
 * SetActive cancels whatever command the manager reports in progress, and OnLeaving tears down the
 * toast or timer. The skip, advance, message, timeout and duration fields are serialized by key
 * and edited through lazily cached display values that issue set commands against the toy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using VisibilityState = UI.Interfaces.Data.VisibilityState;
using Strings = UI.Localization.Strings;
using Timer = System.Timers.Timer;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public abstract class PlayToyViewModel<T> : ToyViewModel<T>, IPlayToyViewModel where T: PlayToy
    {

        /// <summary>
        /// Backing field for IsComputing, which the default BeforePlay and AfterPlay commands
        /// toggle.
        /// </summary>
        private bool _isComputing;
        /// <summary>
        /// Runs the before, play and after steps in order, and undoes earlier steps when a later
        /// one fails or is canceled.
        /// </summary>
        private class MasterPlayCommand : CommandBase
        {
            private readonly PlayToyViewModel<T> _playToyVm;
            private ICommandBase _beforePlay;
            private ICommandBase _play;
            private ICommandBase _afterPlay;

            public MasterPlayCommand(IFacade facade, PlayToyViewModel<T> playToyVm) : base(facade)
            {
                _playToyVm = playToyVm;
            }

            public override int? ProgressIndicatorDelay => null;
            public override bool IsCancelable => true;

            /// <summary>
            /// Fresh commands are built from the three factories on every run, so a repeated play
            /// never reuses a finished step. A stage that is canceled or whose LastResult is false
            /// ends the run with LastResult false, and so does cancellation of this command.
            /// </summary>
            public override async Task Do()
            {
                _beforePlay = _playToyVm.BeforePlay(); 
                _play = _playToyVm.Play();
                _afterPlay = _playToyVm.AfterPlay();

                // Publishing this command is what lets SetActive on any play toy cancel it through
                // the manager.
                Facade.PlayToysManager.CommandInProgress = this;

                await DoNestedCommand(_beforePlay);
                if (_beforePlay != null)
                {
                    // Nothing has been shown or played yet, so this exit only marks the run as
                    // failed.
                    if (_beforePlay.CancelToken?.IsCancellationRequested == true || _beforePlay.LastResult == false ||
                        CancelToken?.IsCancellationRequested == true)
                    {
                        LastResult = false;
                        return;
                    }
                }

                Timer timer = null;
                // Released by the timer's Disposed handler; the blocking wait below polls it.
                var waiter = new ManualResetEventSlim(false);

                // The toast appears only when the message value is true. The timer is added only
                // when the timeout is also on and the duration is positive.
                if (_playToyVm.ShowMessageValue.BuildingValue)
                {
                    // Keyed by the toy, so each KillToastEvent published with the same toy targets
                    // this toast.
                    var toastPayload = new TopShowToastPayload(_playToyVm.InstructionTextValue.BindableText)
                    {
                        ToastDuration = TimeSpan.Zero,
                        ToastID = _playToyVm.Toy
                    };
                    Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);

                    if (_playToyVm.TimeoutValue.BuildingValue && _playToyVm.TimeoutDurationValue.BuildingValue > 0)
                    {

                        // The duration is in seconds while the timer interval is in milliseconds,
                        // so 5 becomes 5000. AutoReset false makes the timer fire once.
                        timer = new Timer(_playToyVm.TimeoutDurationValue.BuildingValue * 1000) {AutoReset = false};
                        // Elapsing only disposes the timer. As a result, both expiry and
                        // OnLeaving's dispose run the same cleanup in the Disposed handler.
                        timer.Elapsed += (sender, args) => timer.Dispose();
                        timer.Disposed += (s, e) =>
                        {
                            Aggregator.GetEvent<KillToastEvent>().Publish(_playToyVm.Toy);
                            _playToyVm.CurrentTimer = null;
                            waiter.Set();
                        };
                        timer.Start();

                        // Stored so OnLeaving can dispose a pending timer early.
                        _playToyVm.CurrentTimer = timer;
                    }
                }

                // An exception from Play is held rather than propagated, so the after step can
                // still run before it is rethrown.
                Exception exceptionThrown = null;

                try
                {
                    if (_play != null)
                    {
                        await DoNestedCommand(_play);
                        // On cancel or failure the toast is removed and only the before step is
                        // undone, since Play did not succeed.
                        if (_play.CancelToken?.IsCancellationRequested == true || _play.LastResult == false ||
                            CancelToken?.IsCancellationRequested == true)
                        {
                            Aggregator.GetEvent<KillToastEvent>().Publish(_playToyVm.Toy);
                            if (_beforePlay != null) await _beforePlay.Undo();
                            LastResult = false;
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptionThrown = ex;
                }

                // The exception cleanup and the blocking wait only happen when a timer is running;
                // otherwise control goes straight to the after step.
                if (timer != null)
                {
                    // Cleans up here but falls through, so the after step still runs and the
                    // wrapped exception is thrown at the end.
                    if (exceptionThrown != null)
                    {
                        Aggregator.GetEvent<KillToastEvent>().Publish(_playToyVm.Toy);
                        if (_beforePlay != null) await _beforePlay.Undo();
                        LastResult = false;
                    }
                    else if (_playToyVm.BlockingMessage)
                    {
                        // Set inside the background loop so the outer method can return instead of
                        // running the after step.
                        var canceled = false;
                        await Task.Run(async () =>
                        {
                            // Waits in 100 ms slices so a cancel request is noticed within about a
                            // tenth of a second while the message is up. The loop ends when the
                            // timer elapses or OnLeaving disposes it.
                            while (!waiter.Wait(100))
                                if (CancelToken?.IsCancellationRequested == true)
                                {
                                    Aggregator.GetEvent<KillToastEvent>().Publish(_playToyVm.Toy);
                                    // Both completed steps are undone, the later one first.
                                    if (_play != null) await _play.Undo();
                                    if (_beforePlay != null) await _beforePlay.Undo();
                                    LastResult = false;
                                    canceled = true;
                                    return;
                                }
                        });
                        if (canceled)
                            return;
                    }
                }
                // Reached after a non-blocking message, a finished blocking wait, or a held
                // exception.
                await DoNestedCommand(_afterPlay);
                if (_afterPlay != null)
                {
                    if (_afterPlay.CancelToken?.IsCancellationRequested == true || _afterPlay.LastResult == false ||
                        CancelToken?.IsCancellationRequested == true)
                    {
                        // When the after step fails or is canceled, Play and the before step are
                        // undone in reverse order.
                        if (_play != null) await _play.Undo();
                        if (_beforePlay != null) await _beforePlay.Undo();
                        LastResult = false;
                        return;
                    }
                }

                // Only the message of the held exception survives, and only after the after step
                // has run.
                if (exceptionThrown != null)
                    throw new CommandFailureException(exceptionThrown.Message);
            }

            /// <summary>
            /// Undoes the three steps in the opposite order to Do.
            /// </summary>
            public override async Task Undo()
            {
                await _afterPlay.Undo();
                if (_play != null) await _play.Undo();
                await _beforePlay.Undo();
            }

            public override string Description { get => Strings.Play_Action; set { } }
        }

        /// <summary>
        /// Factory for the toy-specific play command; MasterPlayCommand invokes it once per run.
        /// </summary>
        protected abstract Func<ICommandBase> Play { get; }
        
        
        /// <summary>
        /// The keys written here must match those read by the deserializing constructor.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("_skip", _skip);
            info.AddValue("_automaticallyAdvance", _automaticallyAdvance);
            info.AddValue("InstructionText", this._instructionText);
            info.AddValue("Timeout", this._timeout);
            info.AddValue("TimeoutDuration", this._timeoutDuration);
            info.AddValue("ShowMessage", this._showMessage);
        }

        /// <summary>
        /// Reads the same keys. _showMessage is restored before CommonInit, so the message group
        /// opens to match.
        /// </summary>
        protected PlayToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("_skip", out _skip);
            info.GetValue("_automaticallyAdvance", out _automaticallyAdvance);
            info.GetValue("InstructionText", out _instructionText);
            info.GetValue("Timeout", out _timeout);
            info.GetValue("TimeoutDuration", out _timeoutDuration);
            info.GetValue("ShowMessage", out _showMessage);

            CommonInit();
        }
       
        public override string IconResource => "PlayToyTreeIcon";
        
        
        
        
        protected PlayToyViewModel(T toy, IFacade facade) : base(toy, facade, VisibilityState.Visible)
        {
            CommonInit();
        }
        /// <summary>
        /// Builds the message section as a checkbox expander bound to ShowMessageValue, expanded
        /// when _showMessage is true. Both constructors call it.
        /// </summary>
        private void CommonInit()
        {
            MessageGroup = new ContainerDetailWithCheckBox(() => ShowMessageValue,
                preferredStyle: "CheckBoxExpanderStyle", alwaysShow: false)
            {
                 IsExpanded = _showMessage
            };
        }

        
        /// <summary>
        /// Each call returns a new command bound to this view model.
        /// </summary>
        public ICommandBase MasterPlay() => new MasterPlayCommand(Facade, this);

        /// <summary>
        /// The default before step marks the toy as computing, and its undo clears the flag.
        /// </summary>
        protected virtual Func<ICommandBase> BeforePlay => () => new GenericCommand(Facade)
            {
                OnDo = async () =>
                {
                    IsComputing = true;
                },
                OnUndo = async () =>
                {
                    IsComputing = false;
                }
            };

        /// <summary>
        /// The default after step clears the computing flag and its undo sets it again, matching
        /// the reverse order of MasterPlayCommand.Undo.
        /// </summary>
        protected virtual Func<ICommandBase> AfterPlay => () => new GenericCommand(Facade)
            {
                OnDo = async () =>
                {
                    IsComputing = false;
                },
                OnUndo = async () =>
                {
                    IsComputing = true;
                }
            };

        /// <summary>
        /// Disposing a pending timer fires its Disposed handler, which kills the toast, clears
        /// CurrentTimer and releases any blocking wait. Without a timer, a shown message is killed
        /// directly. Returns the OnLeavingCommand result, which is null by default.
        /// </summary>
        public Func<ICommandBase> OnLeaving => () =>
        {
            if (CurrentTimer != null)
            {
                CurrentTimer.Dispose();
            }
            else if (_showMessage)
            {
                Aggregator.GetEvent<KillToastEvent>().Publish(Toy);
            }

            return OnLeavingCommand?.Invoke();

        };

        /// <summary>
        /// When true, MasterPlayCommand waits for the timed message to end before running the after
        /// step.
        /// </summary>
        protected virtual bool BlockingMessage { get; } = false;

        protected Func<ICommandBase> OnLeavingCommand { get; } = null;

        /// <summary>
        /// Compares the manager's active toy with this view model's toy.
        /// </summary>
        public bool IsActive => Facade.PlayToysManager.ActivePlayToy == Toy;

        /// <summary>
        /// Stops playback and cancels the command the manager reports in progress. It then starts
        /// this toy with RunPlayToyCommand, unless this toy is already the one playing. Each access
        /// to the property builds a new command object.
        /// </summary>
        public AsyncDelegateCommand SetActive => new AsyncDelegateCommand(async _ =>
        {
            var manager = Facade.PlayToysManager;
            manager.PlaybackInProgress = false;

            var weAreCurrentlyPlaying = manager.CurrentlyPlayingToy == Toy;

            manager.CommandInProgress?.CancelToken?.Cancel();

            if (!weAreCurrentlyPlaying)
            {
                var cmd = new RunPlayToyCommand(Facade, Toy, true);

                await cmd.Run();
            }
               

        });

        protected bool _skip = false;

        /// <summary>
        /// Raises a change notification only when the value actually changes.
        /// </summary>
        public virtual bool Skip 
        { 
            get => _skip; 
            
            set
            {
                if (value == _skip)
                    return;
                _skip = value;
                RaisePropertyChanged();
            }
        }


        private bool _automaticallyAdvance;

        public bool AutomaticallyAdvance => _automaticallyAdvance;

        /// <summary>
        /// Unlike Skip, raises a notification on every assignment, even one that leaves the value
        /// unchanged.
        /// </summary>
        public override bool IsComputing
        {
            get => _isComputing;
            set
            {
                _isComputing = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Each call builds a new list of three menu actions.
        /// </summary>
        public override List<IUserAction> GetMenuItems() => new List<IUserAction>
        {
            new PushToPropertiesPanelUserAction { Facade = Facade },
            new DeleteSelectedObjectsUserAction(Facade),
            new PlayActionUserAction(Facade)
        };
        
        [ContainerAttribute(Group.Message, Group.None, MappingConstants.DefaultPriority, Order = 999)]
        public ContainerDetail MessageGroup { get; protected set; } 




        private BoolValue _skipDisplay;
        /// <summary>
        /// Reads through Skip but issues each edit as a SetSkipPlayToyCommand targeting the _skip
        /// field.
        /// </summary>
        protected virtual BoolValue GetSkipDisplayProperty() => new BoolValue(() => Strings.Skip) { DataSource = () => Skip, CommandWhenChanged = value => new SetSkipPlayToyCommand(Facade, Toy, value, this.GetPropOrField(nameof(_skip))) };

        /// <summary>
        /// Created on first access and cached in _skipDisplay.
        /// </summary>
        [Property(Group.None, true, 5, PreferedTemplate = "BoolEntryLabelLeft")]

        public BoolValue SkipDisplay => _skipDisplay ?? (_skipDisplay = GetSkipDisplayProperty());

        /// <summary>
        /// Non-null only while a timed message is pending; the Disposed handler resets it.
        /// </summary>
        private System.Timers.Timer CurrentTimer;

        private BoolValue _automaticallyAdvanceDisplay;

        /// <summary>
        /// VisibilityCheck always returns true, so this check never hides the checkbox.
        /// </summary>
        protected virtual BoolValue GetAutomaticallyAdvanceDisplayProperty() => new BoolValue(() => Strings.AutomaticallyAdvance) { DataSource = () => _automaticallyAdvance,VisibilityCheck = ()=>true, CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_automaticallyAdvance)), Toy, tvm => tvm, value)};

        [Property(Group.None, true, 10, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue AutomaticallyAdvanceDisplay => _automaticallyAdvanceDisplay ?? (_automaticallyAdvanceDisplay= GetAutomaticallyAdvanceDisplayProperty());

        /// <summary>
        /// Read by MasterPlayCommand through ShowMessageValue, and by OnLeaving to decide whether a
        /// toast may be showing.
        /// </summary>
        protected bool _showMessage;

        private BoolValue _showMessageValue;

        /// <summary>
        /// Changing the checkbox issues a SetPropertyOrFieldCommand on the _showMessage field
        /// instead of assigning it directly.
        /// </summary>
        [Refreshable]
        public BoolValue ShowMessageValue
        {
            get
            {
                if (_showMessageValue != null)
                    return _showMessageValue;

                _showMessageValue = new BoolValue(() => Strings.Show_Message)
                {

                    DataSource = () => _showMessage,
                    CommandWhenChanged = val => new SetPropertyOrFieldCommand(Facade, this, "_showMessage", val, Toy)
                };

                return _showMessageValue;
            }
        }

        string _instructionText;

        TextValue _instructionTextValue;
        /// <summary>
        /// The edit command reads _instructionTextValue.BuildingValue when the user changes the
        /// text, so it carries the newly entered text.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Order = 901, Group = Group.Message, PreferedTemplate = "ToyGeneralMultiLineTextEntry")]
        public TextValue InstructionTextValue => _instructionTextValue ??
                                                 (_instructionTextValue =
                                                     new TextValue(() => Facade, () => Strings.Message)
                                                     {
                                                         DataSource = () => _instructionText,
                                                         OnUserChanged = () => new SetViewModelPropertyCommand(
                                                             facade: Facade,
                                                             propField: this.GetPropOrField(nameof(_instructionText)),
                                                             toysWithVm: Toy,
                                                             getInstanceContainingPropOrField: (toyVm) => toyVm,
                                                             newValue: _instructionTextValue.BuildingValue)
                                                     });

        private bool _timeout;
        BoolValue _timeoutValue;

        /// <summary>
        /// Shares a composite group with TimeoutDurationValue, so the flag and the duration are
        /// grouped together.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Order = 902, Group = Group.Message, Composite = CompositeGroup.PlayInstructionDuration)]
        public BoolValue TimeoutValue => _timeoutValue ?? (_timeoutValue =
            new BoolValue()
            {
                DataSource = () => _timeout, OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, this, "_timeout", _timeoutValue.BuildingValue, Toy)
            });



        private double _timeoutDuration;

        UnitlessValue _timeoutDurationValue;

        /// <summary>
        /// EnabledCheck ties the duration entry to _timeout. A zero or negative duration means no
        /// timer is started, even with the timeout on.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, Order = 902, Group = Group.Message, Composite = CompositeGroup.PlayInstructionDuration)]
        public UnitlessValue TimeoutDurationValue => _timeoutDurationValue ??
                                                     (_timeoutDurationValue =
                                                         new UnitlessValue(() => Facade)
                                                         {
                                                             DataSource = () => _timeoutDuration,
                                                             OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, this, "_timeoutDuration", _timeoutDurationValue.BuildingValue, Toy),
                                                             EnabledCheck = () => _timeout

                                                         });

        /// <summary>
        /// Adds a Skip notification on top of the base refresh.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Skip));
        }
    }
}
