/*
 * Wraps an Instrument toy and keeps the facade's instrument count in step with its lifetime: the
 * public constructor and Restore each increment the count, and OnDispose decrements it. Its one
 * persisted flag, DrawLinesOfSight, is written and read under the same serialization key. The flag
 * reaches the property grid through a BoolValue that is built lazily, and user edits to it go
 * through SetDrawLinesOfSightCommand. Changing visibility asks the facade to redraw the targets
 * this instrument measured, but only for instrument types where lines of sight apply.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using Commands;
    using Interfaces;
    using Interfaces.Commands.Base;
    using Interfaces.Data;
    using Interfaces.Settings;
    using Interfaces.Settings.Instruments;
    using Localization;
    using Mapping;
    using DisplayProperties;
    using ViewModels.Toys.PhysicalToys;
    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class InstrumentToyViewModelBase: ToyViewModel<Instrument>, IInstrumentToyViewModelBase, UI.Interfaces.Data.IAppearInGraphics
    {
        #region private fields
        private bool _drawLinesOfSight;
        #endregion
        //===========================================================================================================================
        #region construction
        public InstrumentToyViewModelBase(Instrument instrumentToy, IFacade facade) : base(instrumentToy, facade)
        {
            CommonInitialization();
        }

        /// <summary>
        /// Deserialization does not touch the instrument count. The count is incremented later,
        /// when Restore calls CommonInitialization.
        /// </summary>
        protected InstrumentToyViewModelBase(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            info.GetValue("DrawLinesOfSight", out _drawLinesOfSight);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("DrawLinesOfSight", this.DrawLinesOfSight);
        }

        /// <summary>
        /// Paired with the decrement in OnDispose. It is called from the public constructor and
        /// from Restore, so each live instance is counted once.
        /// </summary>
        private void CommonInitialization()
        {
            this.Facade.FacadeContentInfo.IncrementInstrumentCount();
        }
        #endregion

        #region IToyViewModel implementation
        
        public override string IconResource { get; } = "SimulatedInstrumentIcon";

        public virtual InstType Type { get; protected set; }

        /// <summary>
        /// True only for the Scanner, LaserTracker and MobileCmm types. This value also decides
        /// whether DrawLinesOfSightDisplay is visible.
        /// </summary>
        public bool LinesOfSightMakeSense => Type == InstType.Scanner ||
                                            Type == InstType.LaserTracker ||
                                            Type == InstType.MobileCmm;
        public override VisibilityState VisibilityState
        {
            get => _visibilityState;
            set
            {
                // Setting the value it already holds returns early, so no redraw request is
                // raised.
                if (value == _visibilityState)
                {
                    return;
                }

                base.VisibilityState = value;

                // need to redraw all targets that had been measured by this instrument
                if (this.LinesOfSightMakeSense)
                {
                    // Selects only targets whose InstrumentWhoMeasuredMe equals this view model's
                    // toy; targets measured by other instruments are left alone.
                    var viewModels = this.Facade.AllToyViewModelsOfType<TargetToyViewModel>().Where(vm => vm.InstrumentWhoMeasuredMe == this.Toy);

                    this.Facade.RequestGraphicsUpdateForObjects(viewModels);
                }
            }
        }
        #endregion


        #region ToyViewModel overrides
        public override void Restore()
        {
            base.Restore();
            CommonInitialization();
        }

        protected override void OnDispose()
        {
            // The null-conditional on Facade means that disposing with no facade skips the
            // decrement instead of throwing.
            this.Facade?.FacadeContentInfo.DecrementInstrumentCount();
            base.OnDispose();
        }
        #endregion

        #region public properties
        public bool DrawLinesOfSight
        {
            get => _drawLinesOfSight;
            set
            {
                // A plain field write; the display value reads it back through its DataSource
                // lambda.
                _drawLinesOfSight = value;
            }
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Group = Group.None, Order = 40, Intersectable = true, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue DrawLinesOfSightDisplay
        {
            get
            {
                // Built on first access and cached. OnUserChanged reads BuildingValue from the
                // cached field, so it always refers to this same instance.
                if (_drawLinesOfSightDisplay == null)
                {
                    _drawLinesOfSightDisplay = new BoolValue(
                        () => Strings.DrawLinesOfSight,
                        DisplayPropertyTooltip.None)
                    {
                        DataSource = () => DrawLinesOfSight,
                        OnUserChanged =
                            () => new SetDrawLinesOfSightCommand(
                                Facade,
                                _drawLinesOfSightDisplay.BuildingValue,
                                Toy.Yield()),
                        VisibilityCheck = () => LinesOfSightMakeSense,
                    };
                }

                return _drawLinesOfSightDisplay;
            }
        }

        private BoolValue _drawLinesOfSightDisplay;
        #endregion

    }
}
