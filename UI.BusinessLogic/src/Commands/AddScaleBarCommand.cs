/*
 * Creates a scale bar toy under a parent cubby, the building root by default, and chains nested
 * commands on it. First comes an optional copy of selected cubbies into the scale bar's input
 * bucket, then adding a play measurement target for the scale bar. Last, when a primary HUD model
 * exists, the scale bar is set as that instrument's measurement target. Each nested command runs
 * after the scale bar has been added, so all of them can refer to it.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddScaleBarCommand : CommandWithToyResult<ScaleBarToy>
    {
        public Cubby ParentCubby { get; set; }
        public List<Cubby> SelectedCubbies { get; }

        public AddScaleBarCommand(IFacade facade, List<Cubby> inputs = null, Cubby parentCubby = null) : base(facade)
        {
            ParentCubby = parentCubby;
            SelectedCubbies = inputs;
        }

        public override async Task Do()
        {
            // Writes the default back into ParentCubby, so after Do the property reports the root
            // when no parent was given.
            ParentCubby = ParentCubby ?? Building.Root;
            var parent = ParentCubby.GetToy();

            var newCubby = Building.AddScaleBar(parent, Strings.ScaleBar, new ScaleBarToy());
            AddToUndo(newCubby);

            var newScaleBar = (ScaleBarToy)newCubby.GetToy();
            // A null or empty selection skips the copy, so no inputs are added to the scale bar.
            if (SelectedCubbies?.Any() == true)
            {
                var inputBucket = newScaleBar.GetInputBucket();
                CopyCommand copyCommand = new CopyCommand(Facade, SelectedCubbies, inputBucket);
                await this.DoNestedCommand(copyCommand);
            }
            var addMeasurementTargetCommand = new AddPlayMeasurementTargetCommand(Facade, newScaleBar);
            await this.DoNestedCommand(addMeasurementTargetCommand);

            // set the measurement target after the add
            
            var inst = Facade.InstManager.PrimaryHudModel;
            // Without a primary HUD model no measurement target is set, though the play
            // measurement target has already been added.
            if (inst != null)
            {
                var setTargetCommand = new SetMeasurementTargetCommand(Facade, inst.GetToy() as Instrument, newScaleBar,true, false);
                await this.DoNestedCommand(setTargetCommand);
            }

            RequestDirtSweep();
        }

        public override string Description
        {
            get { return Strings.Add_Scale_Bar; }
            set { }
        }
    }
}
