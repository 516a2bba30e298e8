/*
 * Presents one selectable target of a live instrument as a menu item. It offers editable name,
 * planar offset and radial offset fields, a header and description, an active flag and a command
 * that selects the target on the instrument. The target is not stored: every read goes through the
 * supplied delegate, so all values follow whatever that delegate currently returns. Edits go back
 * to the target as SetPropertyOrFieldCommand instances naming the member to set. ProcessorRefresh
 * re-raises the computed members so bindings re-read them.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using UI.Settings.SettingsModels;
using System;
using System.Windows.Input;
using GARSALIA.Core;
using Strings = UI.Localization.Strings;
using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class SelectableTargetViewModel : RefreshableVmBase, IHudTargetAndToolingMenuItemProps
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Evaluated on each IsVisible read; true hides the item.
        /// </summary>
        private readonly Func<bool> _hideTarget;

        private TextValue _name;
        private LengthValue _planarOffset;
        private LengthValue _radialOffset;

        private bool _isSetInProgress;

        public LiveInstrumentViewModel LiveInstrumentVm { get; }
        /// <summary>
        /// Invoked on every SelectableTarget read, so the target is resolved lazily; with a null
        /// delegate SelectableTarget is null.
        /// </summary>
        private readonly Func<SelectableTarget> _selectableTargetFunc;
        public SelectableTarget SelectableTarget => _selectableTargetFunc?.Invoke();
        public Instrument Instrument => LiveInstrumentVm.InstrumentToy;
        public LiveInstrumentInterface LiveInstrument => LiveInstrumentVm.LiveInstrument;

        public SelectableTargetViewModel(IFacade facade, LiveInstrumentViewModel liveInstrument, Func<SelectableTarget> selectableTarget, Func<bool> hideTarget)
        {
            _facade = facade;
            _hideTarget = hideTarget;
            LiveInstrumentVm = liveInstrument;
            _selectableTargetFunc = selectableTarget;

            // The display unit comes from the target name: a name such as "Probe 6mm" contains
            // "MM" once upper-cased and displays in millimetres, while any other name displays in
            // inches. The target and its name must be non-null at construction.
            if (SelectableTarget.name.ToUpper().Contains("MM"))
            {
                DisplayAs = GARSALIA.Core.UnitOfLength.UnitType.Millimeter;
            }
            else
            {
                DisplayAs = GARSALIA.Core.UnitOfLength.UnitType.Inch;
            }
        }

        /// <summary>
        /// Built once on first read. DataSource reads the live target's name. A user edit produces
        /// a command that writes the value being edited into the target's "name" member for the
        /// Instrument.
        /// </summary>
        [Refreshable]
        public TextValue Name => _name ?? (_name = new TextValue(() => _facade, () => Strings.Name, None)
        {
            DataSource = () => SelectableTarget.name,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, SelectableTarget.Yield(), "name", _name.BuildingValue, Instrument)
        });

        /// <summary>
        /// Same pattern as Name, reading and writing the "planarOffset" member.
        /// </summary>
        [Refreshable]
        public LengthValue PlanarOffset => _planarOffset ?? (_planarOffset = new LengthValue(() => _facade, () => Strings.Planar_Offset, None)
        {
            DataSource = () => SelectableTarget.planarOffset,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, SelectableTarget.Yield(), "planarOffset", _planarOffset.BuildingValue, Instrument)
        });

        /// <summary>
        /// Same pattern as Name, reading and writing the "radialOffset" member.
        /// </summary>
        [Refreshable]
        public LengthValue RadialOffset => _radialOffset ?? (_radialOffset = new LengthValue(() => _facade, () => Strings.Radial_Offset, None)
        {
            DataSource = () => SelectableTarget.radialOffset,
            OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, SelectableTarget.Yield(), "radialOffset", _radialOffset.BuildingValue, Instrument)
        });

        public GARSALIA.Core.UnitOfLength.UnitType DisplayAs { get; set; }

        public string MenuHeader => SelectableTarget.name;
        /// <summary>
        /// Formats the radial offset from the instrument's length units into the DisplayAs unit,
        /// with an empty name prefix.
        /// </summary>
        public string MenuDescription => ToolingDefinition.BuildNameDiameterAndUnitString(string.Empty, SelectableTarget.radialOffset, LiveInstrumentVm.InstUnits.LengthUnits, DisplayAs);

        /// <summary>
        /// Uses LastSelectableTarget when it is non-null, otherwise CurrentSelectedTarget. The
        /// match is by name only, so targets sharing a name all report active.
        /// </summary>
        public bool Active => LiveInstrument.LastSelectableTarget == null ? SelectableTarget.name == LiveInstrument.CurrentSelectedTarget?.name : SelectableTarget.name == LiveInstrument.LastSelectableTarget?.name;

        public ICommand SetAsActive =>
            new DelegateCommand(async () =>
            {
                // The flag stays true while the selection command runs so the view can show
                // progress; Active is re-raised afterwards because the selected target may have
                // changed.
                IsSetInProgress = true;
                await new SetSelectableTargetCommand(_facade, Instrument, SelectableTarget).Run();
                IsSetInProgress = false;
                RaisePropertyChanged(nameof(Active));

            });
        public bool Enabled => true;

        public bool IsSetInProgress
        {
            get => _isSetInProgress;
            set
            {
                _isSetInProgress = value;
                RaisePropertyChanged(nameof(IsSetInProgress));
            }
        }

        public bool IsVisible => !_hideTarget.Invoke();

        /// <summary>
        /// SetAsActive is re-raised too because each read builds a new command object.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(MenuDescription));
            RaisePropertyChanged(nameof(Active));
            RaisePropertyChanged(nameof(SetAsActive));
            RaisePropertyChanged(nameof(IsVisible));
        }
    }
}
