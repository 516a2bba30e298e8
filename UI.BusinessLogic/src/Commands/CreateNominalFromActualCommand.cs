/*
 * Turns each construction's actual geometry into its nominal as one undoable step. For every
 * construction, the actual physical toy is copied, quantized to the application's
 * QuantizeToNearest setting and passed to a nested SetNominalCommand. Each nested command is kept
 * in a list that Undo and Redo walk in the order they were done, before a dirt sweep is requested.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreateNominalFromActualCommand : CommandBase
    {
        public List<Construction> Toys { get; private set; }
        public override string Description { get; set; } = Strings.Create_Nominal_from_Actual;
        private readonly List<ICommandBase> _setNominalCmd = new List<ICommandBase>();

        public CreateNominalFromActualCommand(IFacade facade, List<Construction> toys) : base(facade)
        {
            Toys = toys;
        }

        public override async Task Do()
        {
            foreach(var toy in Toys)
            {
                var nominalToy = toy.GetActualPhysicalToy().MakeCopy();
                var rounding = OverwriteSettingsProfile<ApplicationSettings>.Instance.QuantizeToNearest;
                var geo = nominalToy.GetGeometry();
                // Without geometry, a point toy rounds its Point and any other toy rounds its
                // Transform; with geometry, only the geometry is rounded.
                if (geo == null)
                {
                    if (nominalToy is PointToy toy1) toy1.Point.Quantize(rounding);
                    else nominalToy.Transform.Quantize(rounding);
                }
                else geo.Quantize(rounding);
                var setNominalCmd = new SetNominalCommand(Facade, new[] { toy }, nominalToy);
                await DoNestedCommand(setNominalCmd);
                // A command is added only after DoNestedCommand completes, so if a construction's
                // nested command throws, that command is not in the list that Undo and Redo
                // replay.
                _setNominalCmd.Add(setNominalCmd);
            }

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            foreach (var cmd in _setNominalCmd)
            {
                await cmd.Undo();
            }
            RequestDirtSweep();
        }

        public override async Task Redo()
        {
            foreach (var cmd in _setNominalCmd)
            {
                await cmd.Redo();
            }
            RequestDirtSweep();
        }
    }
}
