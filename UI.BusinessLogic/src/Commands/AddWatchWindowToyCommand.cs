/*
 * Saves a watch window as a new toy under the building root. Each projection target gets a cubby
 * in the window's reference bucket. Once the window's view model is wrapped, it is set up to
 * display those targets. The window cubby is then filed under the named watch-windows group
 * through a nested command.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddWatchWindowToyCommand : CommandWithToyResult<WatchWindowToy>
    {
        public List<IProjectionTarget> ProjectTo { get; set; }

        public override string Description
        {
            get { return Strings.Save_Watch_Window; }
            set { }
        }

        public AddWatchWindowToyCommand(List<IProjectionTarget> projectTo, IFacade facade) : base(facade)
        {
            ProjectTo = projectTo;
        }

        public override async Task Do()
        {
            var watchWindowToy = new WatchWindowToy();
            var windowCubby = this.Facade.Building.AddWatchWindowToy(this.Facade.Building.Root, Strings.Watch_Window, watchWindowToy);
            AddToUndo(windowCubby);
            var bucket = watchWindowToy.GetReferenceBucket();
            // ProjectTo must be non-null for the loop. Each entry must also be a Toy, or the cast
            // throws InvalidCastException.
            foreach (var projectable in ProjectTo)
            {
                bucket.AddChild(new Cubby((Toy)projectable, 0), true);
            }
            ((WatchWindowToyViewModel) Facade.WaitForToyToBeWrapped(watchWindowToy)).InitializeDisplayForProjectionTargets();
            // Grouping runs after the view model setup, as a nested command that acts on the
            // already created window cubby.
            var groupCmd = new GetOrAddNamedGroupCommand(Facade, Facade.Building.Root, GroupNodeName.WatchWindowsNode, windowCubby);
            await this.DoNestedCommand(groupCmd);
            RequestDirtSweep();
        }
    }
}
