/*
 * Selects the selectable target of a given type whose size matches a probe radius on a connected
 * instrument, as a nested SetSelectableTargetCommand. Do checks in turn that an instrument is
 * given, that it is connected, that it has targets of the type, and that one matches the size. It
 * throws a CommandFailureException with a specific message at the first check that fails. Undo and
 * Redo forward to the nested command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Instruments;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;

using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;


namespace UI.BusinessLogic.Commands
{
    public class SetPlayProbeCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private readonly targetType _targetType;
        private readonly double _radius;
        private SetSelectableTargetCommand _setSelectableTarget;

        public SetPlayProbeCommand(IFacade facade, Instrument instrument, targetType targetType, double radius) : base(facade)
        {
            _instrument = instrument;
            _targetType = targetType;
            _radius = radius;
        }

        public override async Task Do()
        {
            if (_instrument == null)
                throw new CommandFailureException(Strings.NoInstrumentDefined);
            
            var instVm = ((InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(_instrument)).LiveInstrumentVM;

            if (instVm == null)
                throw new CommandFailureException(string.Format(Strings._0__must_be_connected_, _instrument.Name));
            
            var matchingTargets = instVm.SelectableTargetsViewModels.Where(s => s.SelectableTarget.targAtt.targType == _targetType).ToList();
            if (!matchingTargets.Any())
                throw new CommandFailureException(string.Format(Strings.InstrumentDoesNotSupportSelectableProbesOfThisType, _instrument.Name, EnumHelper.GetLocalizationKey(_targetType).Translate()));

            // The first target of the type whose name matches the size wins; later matches are
            // ignored.
            var targetToSet = matchingTargets.FirstOrDefault(s => DoesTargetMatchProbeSize(s.SelectableTarget, _radius))?.SelectableTarget;
            if (targetToSet == null)
                throw new CommandFailureException(string.Format(Strings.InstrumentDoesNotContainMatchingSelectableTarget, _instrument.Name, _targetType, _radius));

            _setSelectableTarget = new SetSelectableTargetCommand(Facade, _instrument, targetToSet);
            await DoNestedCommand(_setSelectableTarget);
        }

        public override async Task Undo()
        {
            await _setSelectableTarget.Undo();
        }

        public override async Task Redo()
        {
            await _setSelectableTarget.Redo();
        }

        public override string Description { get { return Strings.Set_Probe_Reflector; } set { } }

        private static bool DoesTargetMatchProbeSize(SelectableTarget target, double probeRadius)
        {
            // The best we can do right now is parse out a probe size from the target's name field and hope
            // that it is included in the name.
            var match = Regex.Match(target.name, @"^.*?([0-9]+\.[0-9]+).*$");
            // The parsed number is compared with the diameter: for a radius of 6.35, a name
            // containing "12.7" matches within tolerance, while one containing only "6.35" does
            // not.
            return match.Success && (Convert.ToDouble(match.Groups[1].Value, CultureInfo.InvariantCulture).IsEqualWithinTolerance(probeRadius * 2));
        }
    }
}
