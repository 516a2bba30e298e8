/*
 * Presents the tooling setting's RetroProbe value as two toggles, Point and Ball, each checked
 * when the setting equals its type. Turning one on sends a SetRetroProbeTypeCommand for that type,
 * with a callback that asks the facade to refresh the tooling definition bindable. A subscription
 * made in the constructor calls ProcessorRefresh whenever RetroProbe changes, and OnDispose
 * releases it. Visibility comes from the usingRetro callback.
 */
using System;
using System.Reactive.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Settings;
using UI.Settings.SettingsModels;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Attributes;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// Offers point and ball tip types as two toggles, kept in step with the tooling setting.
    /// </summary>
    public class RetroProbeToolingTypeViewModel : RefreshableVmBase
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Used only in the callback handed to each command, to refresh the tooling definition
        /// view.
        /// </summary>
        private readonly ToolingDefinitionBindable _toolingDefinitionBindable;
        private readonly Func<bool> _usingRetro;
        /// <summary>
        /// The settings object whose RetroProbe value both toggles read and the commands change.
        /// </summary>
        private RetroProbeToolingType RetroProbeToolingType { get; }
        private BoolValue _usePoint;
        private BoolValue _useBall;
        private readonly Instrument _instrument;
        /// <summary>
        /// Holds the RetroProbe change subscription; disposing it stops the refreshes.
        /// </summary>
        private readonly IDisposable _retroProbeTypeChangedToken;

        public RetroProbeToolingTypeViewModel(IFacade facade, ToolingDefinitionBindable toolingDefinitionBindable, Instrument instrument, RetroProbeToolingType retroProbeTooling, Func<bool> usingRetro)
        {
            _facade = facade;
            _toolingDefinitionBindable = toolingDefinitionBindable;
            _instrument = instrument;
            // Kept as a callback so IsVisible follows the current tooling choice each time it is
            // read.
            _usingRetro = usingRetro;

            // Assigned before the subscription below, which reads this property.
            RetroProbeToolingType = retroProbeTooling;
            // Refreshes when RetroProbe changes from any source; the subscription is released in
            // OnDispose.
            _retroProbeTypeChangedToken = RetroProbeToolingType.ObservePropertyChanged().Where(args => args.EventArgs.PropertyName == nameof(UI.Settings.SettingsModels.RetroProbeToolingType.RetroProbe)).Subscribe(_ => ProcessorRefresh());
        }

        public string Label => Strings.TipType;

        [Refreshable]
        public BoolValue UsePoint
        {
            get
            {
                if ( _usePoint == null )
                {
                    _usePoint = new BoolValue(() => Strings.Point_Retro_Probe_End_Type, DisplayPropertyTooltip.None);
                    // With RetroProbe set to Point this reads true while UseBall reads false; any
                    // value other than Point reads false here.
                    _usePoint.DataSource = () => RetroProbeToolingType.RetroProbe == RetroProbe.Point;
                    // Only turning a toggle on issues a command; turning it off does nothing,
                    // because the other toggle makes the change.
                    _usePoint.OnUserChanged = () => _usePoint.BuildingValue ?
                                                    new SetRetroProbeTypeCommand(_facade, _instrument, RetroProbeToolingType, RetroProbe.Point, () => _facade.RequestRefresh(_toolingDefinitionBindable)) :
                                                    null;
                }
                return _usePoint;
            }
        }

        [Refreshable]
        public BoolValue UseBall
        {
            get
            {
                if ( _useBall == null )
                {
                    _useBall = new BoolValue(() => Strings.Ball_Retro_Probe_End_Type, DisplayPropertyTooltip.None);
                    _useBall.DataSource = () => RetroProbeToolingType.RetroProbe == RetroProbe.Ball;
                    // Turning Ball off returns null, so the setting stays Ball until Point is
                    // turned on.
                    _useBall.OnUserChanged = () => _useBall.BuildingValue ?
                                                  new SetRetroProbeTypeCommand(_facade, _instrument, RetroProbeToolingType, RetroProbe.Ball, () => _facade.RequestRefresh(_toolingDefinitionBindable)) :
                                                  null;
                }
                return _useBall;
            }
        }

        /// <summary>
        /// Evaluated on each read; refreshes raise the change so the binding reads it again.
        /// </summary>
        public bool IsVisible => _usingRetro();

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // Both values are computed on read, so raising them makes bindings fetch the current
            // values.
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(Label));
        }

        protected override void OnDispose()
        {
            // Stops further RetroProbe-driven refreshes before the base class disposes.
            _retroProbeTypeChangedToken.Dispose();

            base.OnDispose();
        }
    }
}
