/*
 * Lets the user edit the parameters of one instrument action and then apply them. Each parameter
 * of the action is wrapped, once at construction, in an editable wrapper chosen by its type. Every
 * wrapper edit calls back into OnRefresh, which re-raises the aggregate HasChanges and
 * AnyNonDefaultValues flags. Applying passes a copy of the action to a caller-supplied callback.
 * Unless the action is an auto-update check, the copy is also recorded as the model's last-applied
 * preset in the configuration settings. A subclass supplies its own Apply label and reports
 * cancellation to its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using Prism.Commands;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class InstrumentActionViewModel : ViewBoss
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Receives the copy produced on apply; it is also handed unchanged to the parameter dialog
        /// opened by ShowDialog.
        /// </summary>
        private readonly Action<InstrumentAction> _updateInstrumentAction;
        private bool _active;
        private Instrument _instrument;
        
        public InstrumentAction.AcType InstActionType => InstrumentAction.ActionType;
        public string ProfileName => InstrumentAction.name.Translate();

        /// <summary>
        /// Both flags are false when WrappedParameters is null, and true as soon as any one wrapper
        /// reports the condition.
        /// </summary>
        public bool AnyNonDefaultValues => WrappedParameters?.Any(p => p.OtherThanDefault) ?? false;
        public bool HasChanges => WrappedParameters?.Any(p => p.PendingChanges) ?? false;

        private InstrumentToyViewModel InstrumentVm { get; }
        /// <summary>
        /// Null when the toy view model has no live instrument; the value is passed to the
        /// double-range and region wrappers.
        /// </summary>
        public UnitsProfile InstrumentUnits => InstrumentVm.LiveInstrumentVM?.InstUnits;

        public string ModelId => InstrumentVm.InstrumentModelId;

        public InstrumentAction InstrumentAction { get; }
        
        public List<IActionParameterWrapper> WrappedParameters { get; private set; }

        public InstrumentActionViewModel(
            IFacade facade,
            InstrumentAction action,
            Instrument instrument,
            Action<InstrumentAction> updateInstrumentAction)
            : base(new WindowParameters(), null, true)
        {
            _facade = facade;
            _instrument = instrument;
            InstrumentVm = _instrument.GetViewModel<InstrumentToyViewModel>(facade);
            _updateInstrumentAction = updateInstrumentAction;
            
            InstrumentAction = action;

            // Built once, so the wrapper list matches the action's parameter list as it was at
            // construction; an unsupported parameter type throws here.
            WrappedParameters = WrapInnerParameters(InstrumentAction.parameters);
        }

        public async Task ShowDialog()
        {
            // An action with no parameters is applied at once without opening a dialog; unlike the
            // Apply command, this path does not call ForceClose.
            if (WrappedParameters.Any() == false)
            {
                ApplyParametersToInstrument();
            }
            else
            {
                // The dialog receives the same action and callback, so applying from it reaches
                // the same caller.
                var setAction = new SetInstrumentActionParametersViewModel(_facade, InstrumentAction, _instrument, _updateInstrumentAction);
                await setAction.Show();
            }
        }


        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            // Wrappers are refreshed before the aggregate flags are re-raised.
            WrappedParameters.ForEach(p => _facade.RequestRefresh(p));
            RaisePropertyChanged("HasChanges");
            RaisePropertyChanged("AnyNonDefaultValues");
        }

        public override void OnCultureChanged()
        {
            base.OnCultureChanged();
            // Title is the translated action name, so it is re-raised when the culture changes.
            RaisePropertyChanged(nameof(Title));
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                // Setting the same value again raises no notification.
                if (_active == value) return;
                _active = value;
                RaisePropertyChanged("Active");
            }
        }

        /// <summary>
        /// Every wrapper goes back to its default, and one refresh then updates the aggregate
        /// flags.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (var actionParameter in WrappedParameters)
            {
                actionParameter.SetToDefault();
            }
            _facade.RequestRefresh(this);
        }

        private List<IActionParameterWrapper> WrapInnerParameters(List<InstrumentActionParameter> parameters)
        {
            var wrapped = new List<IActionParameterWrapper>();

            foreach (var actionParameter in parameters)
            {
                // Pattern cases are tested top to bottom and the first match wins; both integer
                // kinds share ActionParamIntWrapper.
                switch (actionParameter)
                {
                    case ActionParamBool actionParamBool:
                        wrapped.Add(new ActionParamBoolWrapper(_facade, actionParamBool)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamIntWithRange actionParamIntWithRange:
                        wrapped.Add(new ActionParamIntWrapper(_facade, actionParamIntWithRange)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamInt actionParamInt:
                        wrapped.Add(new ActionParamIntWrapper(_facade, actionParamInt)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamString actionParamString:
                        wrapped.Add(new ActionParamStringWrapper(_facade, actionParamString)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamButton actionParamButton:
                        wrapped.Add(new ActionParamButtonWrapper(
                            _facade,
                            actionParamButton,
                            GetCurrentWorkingInstrumentAction,
                            UpdateWrappedActionFromButtonPress)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamStringList actionParamStringList:
                        wrapped.Add(new ActionParamStringListWrapper(_facade, actionParamStringList)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamDoubleWithRange actionParamDoubleWithRange:
                        // canConvertToJobUnits selects the wrapper that displays the value in job
                        // units; both variants receive InstrumentUnits.
                        if (actionParamDoubleWithRange.canConvertToJobUnits)
                        {
                            wrapped.Add(
                                new ActionParamDoubleWithRangeDisplayInJobUnitsWrapper(
                                    _facade,
                                    actionParamDoubleWithRange,
                                    InstrumentUnits)
                                {
                                    UpdateParent = () => OnRefresh()
                                });
                        }
                        else
                        {
                            wrapped.Add(
                                new ActionParamDoubleWithRangeWrapper(
                                    _facade,
                                    actionParamDoubleWithRange,
                                    InstrumentUnits)
                                {
                                    UpdateParent = () => OnRefresh()
                                });
                        }
                        break;

                    case ActionParamDateTime actionParamDateTime:
                        wrapped.Add(new ActionParamDateTimeWrapper(_facade, actionParamDateTime)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamTimeSpan actionParamTimeSpan:
                        wrapped.Add(new ActionParamTimeSpanWrapper(_facade, actionParamTimeSpan)
                        {
                            UpdateParent = () => OnRefresh()
                        });
                        break;

                    case ActionParamRegions actionParamRegions:
                        wrapped.Add(
                            new ActionParamRegionsWrapper(
                                _facade,
                                actionParamRegions,
                                InstrumentUnits)
                            {
                                UpdateParent = () => OnRefresh()
                            });
                        break;

                    default:
                        // Any parameter type not listed above aborts construction of the view
                        // model.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return wrapped;
        }

        /// <summary>
        /// Button wrappers receive MakeCopy's result rather than InstrumentAction itself; their
        /// results come back through UpdateWrappedActionFromButtonPress.
        /// </summary>
        private InstrumentAction GetCurrentWorkingInstrumentAction()
        {
            return InstrumentAction.MakeCopy();
        }

        private void UpdateWrappedActionFromButtonPress(InstrumentAction newAction)
        {
            foreach (var wrappedParameter in WrappedParameters)
            {
                // Parameters are matched by name; a wrapped parameter missing from the returned
                // action keeps its current value.
                var newParam = newAction.GetParameterByName(wrappedParameter.InstrumentActionParameter.name);
                if (newParam == null) continue;
                
                // Each matched parameter is overwritten and its wrapper refreshed at once, with no
                // aggregate refresh afterwards.
                wrappedParameter.InstrumentActionParameter.SetEqualTo(newParam);
                wrappedParameter.ProcessorRefresh();
            }
        }

        /// <summary>
        /// Optional hook run on every wrapper edit, before this view model's refresh is requested.
        /// </summary>
        public Action ParameterModifiedAction { get; set; }
        private void OnRefresh()
        {
            ParameterModifiedAction?.Invoke();
            _facade.RequestRefresh(this);
        }
        public void DiscardChanges()
        {
            foreach (var actionParameter in WrappedParameters)
            {
                // Every wrapper drops its pending edits; no refresh is requested afterwards.
                actionParameter.CancelChanges();
            }
        }

        public InstrumentAction GetParameters(InstrumentAction action)
        {
            // Copies only the argument passed in; the instance's own InstrumentAction is not
            // consulted.
            return action.MakeCopy();
        }

        public void ApplyParametersToInstrument()
        {
            var paramActionCopy = GetParameters(InstrumentAction);
            _updateInstrumentAction(paramActionCopy);

            // autoUpdateCheckConfig actions are applied but never stored as last-applied presets
            // for the model ID.
            if (InstrumentAction.ActionType != InstrumentAction.AcType.autoUpdateCheckConfig)
            {
                OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance.AddLastAppliedPresetsForModelID(ModelId, paramActionCopy);
            }
        }

        public ICommand Reset => new DelegateCommand(ResetToDefaults);

        /// <summary>
        /// Routed through the virtual OnCancel so the subclass can add its cancellation notice.
        /// </summary>
        public ICommand Cancel => new DelegateCommand(() =>
        {
            OnCancel();
        });

        protected virtual void OnCancel()
        {
            DiscardChanges();
            ForceClose();
        }

        public ICommand Apply => new DelegateCommand(() =>
        {
            // Parameters are applied before the window is closed.
            ApplyParametersToInstrument();
            ForceClose();
        });

        public override string Title => ProfileName;

        /// <summary>
        /// Defaults to the localized Apply text; the subclass overrides it with its own label.
        /// </summary>
        public virtual string ApplyName => Strings.Apply;
    }

    public class ApplyUIWithOkButtonViewModel : InstrumentActionViewModel
    {
        /// <summary>
        /// Called on every read of ApplyName, so the label can change while the window is open.
        /// </summary>
        private readonly Func<string> _applyButtonLabel;
        /// <summary>
        /// Invoked after the base handling, both from the Cancel command and from OnUserCanceled.
        /// </summary>
        private readonly Action _closedByCancel;

        public override string ApplyName => _applyButtonLabel.Invoke();

        public ApplyUIWithOkButtonViewModel(
            IFacade facade,
            InstrumentAction action,
            Instrument instrument,
            Action<InstrumentAction> updateInstrumentAction,
            Func<string> applyButtonLabel,
            Action closedByCancel)
            : base(facade, action, instrument, updateInstrumentAction)
        {
            _applyButtonLabel = applyButtonLabel;
            _closedByCancel = closedByCancel;
        }

        protected override void OnCancel()
        {
            base.OnCancel();
            _closedByCancel.Invoke();
        }

        public override void OnUserCanceled()
        {
            base.OnUserCanceled();
            _closedByCancel.Invoke();
        }

        public override string MatchingViewOverride => "InstrumentActionView";
    }
}
