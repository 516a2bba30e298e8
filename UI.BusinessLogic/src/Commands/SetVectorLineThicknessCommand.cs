/*
 * Sets one line thickness on each given settings provider as an undoable command keyed by the
 * provider's toy. Do captures every toy's current thickness first, then writes the new value
 * through the static helper, which also reports a cosmetic change to the building. Undo writes the
 * captured values back through the same helper, so Do must precede Undo.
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
    public class SetVectorLineThicknessCommand : CommandBase
    {
        private readonly int _newVal;
        private Dictionary<Toy, int> _previousValues;

        public List<Toy> ParentsWithSettings { get; }
        public override string Description { get; set; } = string.Format(Strings.Set__0_, Strings.Thickness);

        public SetVectorLineThicknessCommand(IFacade facade, IEnumerable<IVectorGroupSettingsProvider> parentsWithSettings, int newVal) : base(facade)
        {
            _newVal = newVal;
            ParentsWithSettings = parentsWithSettings.Select(p => p.GetToy()).ToList();
        }

        public override async Task Do()
        {
            // Because the capture happens in Do, running Do again records the thickness left by
            // the earlier run. A toy listed twice makes ToDictionary throw before any write.
            _previousValues = ParentsWithSettings.ToDictionary(
                t => t,
                t => t.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.LineThickness);

            foreach (var parentWithSettings in ParentsWithSettings)
            {
                UpdateLineThickness(_newVal, parentWithSettings, Facade);
            }

        }

        public override async Task Undo()
        {
            foreach (var keyValuePair in _previousValues)
            {
                UpdateLineThickness(keyValuePair.Value, keyValuePair.Key, Facade);
            }
        }

        /// <summary>
        /// Public and static, so callers can apply a thickness without an undo record.
        /// </summary>
        public static void UpdateLineThickness(int newVal, Toy parentWithSettings, IFacade facade)
        {
            parentWithSettings.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.LineThickness =
                newVal;
            facade.Building.OnToyCosmeticChange(parentWithSettings);
        }
    }
}
