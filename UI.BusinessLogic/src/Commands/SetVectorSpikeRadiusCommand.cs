/*
 * Defines an undoable command that sets the vector spike radius on a group of toys. The
 * constructor maps each settings provider to its toy. Do stores each toy's current radius before
 * writing the new one, and Undo writes the stored values back, which requires Do to have run
 * first. Every write goes through UpdateSpikeRadius.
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
    public class SetVectorSpikeRadiusCommand : CommandBase
    {
        private readonly double _newVal;
        private Dictionary<Toy, double> _previousValues;

        public List<Toy> ParentsWithSettings { get; }

        public SetVectorSpikeRadiusCommand(IFacade facade, IEnumerable<IVectorGroupSettingsProvider> parentsWithSettings, double newVal) : base(facade)
        {
            ParentsWithSettings = parentsWithSettings.Select(p => p.GetToy()).ToList();
            _newVal = newVal;
        }

        public override async Task Do()
        {
            // Snapshot taken at Do time. ToDictionary throws if two providers return the same toy.
            _previousValues = ParentsWithSettings.ToDictionary(t => t, t => t.GetViewModel<IVectorGroupSettingsProvider>(null).VectorGroupSettings.SpikeRadius);

            foreach (var parentWithSettings in ParentsWithSettings)
            {
                UpdateSpikeRadius(_newVal, parentWithSettings, Facade);
            }
        }

        public override async Task Undo()
        {
            foreach (var parent in _previousValues)
            {
                UpdateSpikeRadius(parent.Value, parent.Key, Facade);
            }
        }

        /// <summary>
        /// Public and static, so a single toy can be updated directly. Each write is followed by
        /// OnToyCosmeticChange for that toy.
        /// </summary>
        public static void UpdateSpikeRadius(double newVal, Toy parentWithSettings, IFacade facade)
        {
            parentWithSettings.GetViewModel<IVectorGroupSettingsProvider>(null).VectorGroupSettings.SpikeRadius = newVal;
            facade.Building.OnToyCosmeticChange(parentWithSettings);
        }

        /// <summary>
        /// Built once per instance from the localized format and name strings.
        /// </summary>
        public override string Description { get; set; } = string.Format(Strings.Set__0_, Strings.Spike_Radius);
    }
}
