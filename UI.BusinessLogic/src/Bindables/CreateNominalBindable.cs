/*
 * Offers the ways to give a construction a nominal: manual entry, extraction from CAD, picking an
 * existing feature, or taking the measured actual. It also exposes a flag that is true while no
 * nominal exists. Every option is built lazily on first read and is visible only while the
 * construction has no nominal, so all of them vanish once one is created. The button options
 * return commands directly, while the CAD and pick options start prompting flows on the
 * construction supplied by their Data delegate. A subscription to CAD-existence changes refreshes
 * the CAD option and is ended in OnDispose.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Commands.DimensionUserActions;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;

using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public class CreateNominalBindable : RefreshableVmBase
    {
        /// <summary>
        /// Kept so OnDispose can end the subscription made in the constructor.
        /// </summary>
        private readonly IDisposable _cadToyExistenceInFacadeEventToken;
        private readonly Construction _construction;
        private readonly IFacade _facade;
        private BoolValue _noNominal;
        private ButtonValue _enterManually;
        private PromptToggleButtonValue _extractFromCad;
        private PromptToggleButtonValue _fromExistingFeature;
        private ButtonValue _fromActual;

        public CreateNominalBindable(Construction toy, IFacade facade)
        {
            _facade = facade;
            _construction = toy;

            // Only the CAD option is refreshed here, because it is the one whose enabled state
            // reads CadExistsInFacade.
            _cadToyExistenceInFacadeEventToken = _facade.EventAggregator.GetEvent<CadToyExistenceInFacadeChangedEvent>().Subscribe(_ =>
            {
                _facade.RequestRefresh(_extractFromCad);
            });
        }

        /// <summary>
        /// Its value and its visibility are both true exactly when the construction lacks a
        /// nominal. OnUserChanged returns null, so a user edit issues no command.
        /// </summary>
        [Property(Composite = CompositeGroup.CreateNominal, Order = 0)]
        public BoolValue NoNominal => this._noNominal ?? (this._noNominal = new BoolValue(() => string.Empty, DisplayPropertyTooltip.None)
        {
            DataSource = () => this._construction.GetNominal() == null,
            OnUserChanged = () => null,
            VisibilityCheck = () => this._construction.GetNominal() == null
        });

        [Property(Composite = CompositeGroup.CreateNominal, Order = 0)]
        public ButtonValue EnterManually
        {
            get
            {
                if (this._enterManually == null)
                {
                    // Captured once, so every click issues a command for the same single-item
                    // list.
                    var cons = new[] { _construction }.ToList();

                    // Disabled while the actual behavior is still unknown or the construction is a
                    // CAD feature.
                    this._enterManually = new ButtonValue(
                        null,
                        () => Strings.Manual_Entry,
                        DisplayPropertyTooltip.None,
                        horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        EnabledCheck = () => !(this._construction.GetActualBehavior() is UnknownBehavior) && !(this._construction.Behavior is CADFeatureBehavior),
                        OnUserClicked = () => new CreateNominalByEnteringManuallyCommand(this._facade, cons),
                        VisibilityCheck = () => this._construction.GetNominal() == null
                    };

                }
                return this._enterManually;
            }
        }

        [Property(Composite = CompositeGroup.CreateNominal, Order = 0)]
        public PromptToggleButtonValue ExtractFromCad
        {
            get
            {
                if (this._extractFromCad == null)
                {
                    // Enabled only while CAD exists in the facade and no other prompt is active.
                    // The prompting manager is fetched through a delegate on each use rather than
                    // stored.
                    this._extractFromCad = new PromptToggleButtonValue(() => _facade?.PromptingManager,
                                                                   () => Strings.From_CAD,
                                                                   () => Strings.From_CAD,
                                                                   DisplayPropertyTooltip.None,
                                                                   horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        EnabledCheck = () => _facade.FacadeContentInfo.CadExistsInFacade && !_facade.PromptingManager.PromptingActive,
                        Workflow = () =>
                        {
                            // Opens the extraction view for the constructions from Data. The
                            // extraction mode is passed as a delegate, so it is read when invoked
                            // rather than now.
                            var x = new ExtractFeaturesFromCadViewModel(this._facade, new CreateNominalFromCadStep(this._extractFromCad.Data().OfType<Construction>(), () => ApplicationSettings.Instance.CadExtractionMode));
                            x.ShowAndForget();
                            // Returning null means the toggle hands no prompt workflow back to its
                            // caller, since the extraction view drives the flow.
                            return null;
                        },
                        Data = () => { return _construction.Yield(); },
                        VisibilityCheck = () => this._construction.GetNominal() == null
                    };
                }

                return this._extractFromCad;
            }
        }

        /// <summary>
        /// Raises a change for NoNominal after the base refresh, because its value is recomputed
        /// from the construction on every read.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            this.RaisePropertyChanged(nameof(this.NoNominal));
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Ends the CAD-existence subscription after the base disposal has run.
            this._cadToyExistenceInFacadeEventToken.Dispose();
        }

        [Property(Composite = CompositeGroup.CreateNominal, Order = 0)]
        public PromptToggleButtonValue FromExistingFeature
        {
            get
            {
                if (this._fromExistingFeature  == null)
                {
                    // Enabled only while no other prompt is active. Unlike the CAD option, it does
                    // not depend on CAD being loaded.
                    this._fromExistingFeature = new PromptToggleButtonValue(() => _facade?.PromptingManager,
                                                                        () => Strings.Pick,
                                                                        () => Strings.Pick,
                                                                        DisplayPropertyTooltip.None,
                                                                        horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        EnabledCheck = () => !_facade.PromptingManager.PromptingActive,
                        Data = () =>
                        {
                            return _construction.Yield();
                        },
                        Workflow = () =>
                        {
                            // Resolved when the workflow starts, so the step receives the
                            // constructions Data returns at that moment.
                            var cons = this._fromExistingFeature.Data().OfType<Construction>().ToList();
                            return new PromptWorkflow(this._facade, new CreateNominalFromExistingStep(cons), () => Strings.Set_Nominal);
                        },
                        VisibilityCheck = () => this._construction.GetNominal() == null
                    };

                }

                return this._fromExistingFeature;
            }
        }


        [Property(Composite = CompositeGroup.CreateNominal, Order = 0)]
        public ButtonValue FromActual
        {
            get
            {
                if (this._fromActual  == null)
                {
                    this._fromActual = new ButtonValue(
                        null,
                        () => Strings.From_Measured,
                        DisplayPropertyTooltip.None,
                        horizontalAlignment: HorizontalAlignment.Stretch)
                    {
                        OnUserClicked = () => new CreateNominalFromActualCommand(this._facade, this._fromActual.Data().OfType<Construction>().ToList()),
                        Data = () => { return _construction.Yield(); },
                        EnabledCheck = () =>
                        {
                            // Reads the same Data delegate the click uses, so the check and the
                            // command cover the same constructions.
                            var cons = this._fromActual.Data().OfType<Construction>().ToList();

                            // A CAD feature blocks creating the nominal from the measured value,
                            // even when its actual is valid.
                            if (cons.Any(cons1 => cons1.Behavior is CADFeatureBehavior))
                            {
                                return false;
                            }

                            // Every construction needs an actual physical toy that exists, is
                            // valid and is not an UnknownToy. For example, a single construction
                            // whose actual toy is null leaves the button disabled.
                            return cons.All(c =>
                            {
                                var toy = c.GetActualPhysicalToy();
                                return toy != null && toy.Valid && !(toy is UnknownToy);
                            });
                        },
                        VisibilityCheck = () => this._construction.GetNominal() == null
                    };
                }

                return this._fromActual;
            }
        }
    }
}
