/*
 * Sets one vector graphic type on each given settings provider as an undoable command keyed by the
 * provider's toy. Do records every toy's current type, then writes the new value through the
 * static helper, which also reports a cosmetic change to the building. Undo writes the recorded
 * values back through the same helper, so Do must run before Undo.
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
    public class SetVectorGraphicTypeCommand : CommandBase
    {
        private readonly VectorGraphicType _newVal;
        private Dictionary<Toy, VectorGraphicType> _previousValues;

        public List<Toy> ParentsWithSettings { get; }

        public override string Description { get; set; } = string.Format(Strings.Set__0_, Strings.Type);

        public SetVectorGraphicTypeCommand(IFacade facade, IEnumerable<IVectorGroupSettingsProvider> parentsWithSettings, VectorGraphicType newVal) : base(facade)
        {
            // Providers are reduced to toys here; their view models are looked up again from the
            // toy on each read and write.
            ParentsWithSettings = parentsWithSettings.Select(p => p.GetToy()).ToList();
            _newVal = newVal;
        }

        public override async Task Do()
        {
            // ToDictionary throws on a duplicate toy, so such input fails before any value is
            // changed.
            _previousValues = ParentsWithSettings.ToDictionary(
                t => t,
                t => t.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.GraphicType);

            foreach (var parentWithSettings in ParentsWithSettings)
            {
                UpdateGraphicType(_newVal, parentWithSettings, Facade);
            }
        }

        public override async Task Undo()
        {
            foreach (var keyValuePair in _previousValues)
            {
                UpdateGraphicType(keyValuePair.Value, keyValuePair.Key, Facade);
            }
        }

        /// <summary>
        /// Public and static, so the value can be applied without creating an undo record.
        /// </summary>
        public static void UpdateGraphicType(VectorGraphicType newVal, Toy parentWithSettings, IFacade facade)
        {
            parentWithSettings.GetViewModel<IVectorGroupSettingsProvider>().VectorGroupSettings.GraphicType =
                newVal;
            facade.Building.OnToyCosmeticChange(parentWithSettings);
        }
    }
}
