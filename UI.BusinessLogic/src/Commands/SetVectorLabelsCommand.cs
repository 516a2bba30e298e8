/*
 * Sets show-labels on or off for each given settings provider as an undoable command keyed by the
 * provider's toy. Do records every toy's current flag before writing the new one through the
 * static helper, which also reports a cosmetic change to the building. Undo restores the recorded
 * flags through the same helper, so it depends on Do having run first.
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
    public class SetVectorLabelsCommand : CommandBase
    {
        private readonly bool _newVal;
        private Dictionary<Toy, bool> _previousValues;

        public List<Toy> ParentsWithSettings { get; }
        public override string Description { get; set; } = string.Format(Strings.Set__0_, Strings.Show_Labels);

        public SetVectorLabelsCommand(IFacade facade, IEnumerable<IVectorGroupSettingsProvider> vectorGroupSettingsProviders, bool newVal) : base(facade)
        {
            ParentsWithSettings = vectorGroupSettingsProviders.Select(p => p.GetToy()).ToList();
            _newVal = newVal;
        }

        public override async Task Do()
        {
            // The snapshot is taken before any write; a toy listed twice makes ToDictionary throw
            // before anything changes.
            _previousValues = ParentsWithSettings.ToDictionary(
                t => t,
                t => t.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.ShowLabels);

            foreach (var parentWithSettings in ParentsWithSettings)
            {
                UpdateShowLabels(_newVal, parentWithSettings, Facade);
            }
        }

        public override async Task Undo()
        {
            foreach (var keyValuePair in _previousValues)
            {
                UpdateShowLabels(keyValuePair.Value, keyValuePair.Key, Facade);
            }
        }

        /// <summary>
        /// Public and static, so the flag can be applied without an undo record.
        /// </summary>
        public static void UpdateShowLabels(bool newVal, Toy parentWithSettings, IFacade facade)
        {
            parentWithSettings.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.ShowLabels =
                newVal;
            facade.Building.OnToyCosmeticChange(parentWithSettings);
        }
    }
}
