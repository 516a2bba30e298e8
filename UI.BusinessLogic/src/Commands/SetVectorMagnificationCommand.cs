/*
 * Sets one magnification on each given settings provider as an undoable command keyed by the
 * provider's toy. Do captures each toy's current magnification, then writes the new value through
 * the static helper, which also reports a cosmetic change to the building. Undo restores the
 * captured values through that helper, so Undo needs an earlier Do.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SetVectorMagnificationCommand : CommandBase
    {
        private readonly double _newVal;
        private Dictionary<Toy, double> _previousValues;

        public List<Toy> ParentsWithSettings { get; }
        public override string Description { get; set; } = string.Format(Strings.Set__0_, Strings.Magnification);

        public SetVectorMagnificationCommand(IFacade facade, IEnumerable<IVectorGroupSettingsProvider> settingsProvider, double newVal) : base(facade)
        {
            ParentsWithSettings = settingsProvider.Select(p => p.GetToy()).ToList();
            _newVal = newVal;
        }

        public override async Task Do()
        {
            // Snapshot before writing; ToDictionary throws on a repeated toy, so such input
            // changes nothing.
            _previousValues = ParentsWithSettings.ToDictionary(
                t => t,
                t => t.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.Magnification);

            foreach (var parentWithSettings in ParentsWithSettings)
            {
                UpdateMagnification(_newVal, parentWithSettings, Facade);
            }
        }

        public override async Task Undo()
        {
            foreach (var keyValuePair in _previousValues)
            {
                UpdateMagnification(keyValuePair.Value, keyValuePair.Key, Facade);
            }
        }

        /// <summary>
        /// Public and static, so a magnification can be applied without creating an undo record.
        /// </summary>
        public static void UpdateMagnification(double newVal, Toy parentWithSettings, IFacade facade)
        {
            parentWithSettings.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.Magnification =
                newVal;
            facade.Building.OnToyCosmeticChange(parentWithSettings);
        }
    }
}
