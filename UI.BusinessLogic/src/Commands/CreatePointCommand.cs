/*
 * Adds one point toy under a chosen parent cubby and records it for undo. The constructor takes
 * only the facade, so ParentCubby, Point and optionally Name and Normal must be set before Do
 * runs. Do checks the inputs, then AddPoint adds the point through the building, requests a dirt
 * sweep and returns the new cubby for Do to add to undo.
 */
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CreatePointCommand : CommandWithToyResult<PointToy>
    {
        public CreatePointCommand(IFacade facade)
            : base(facade)
        {
        }

        public string Name { get; set; }
        public Cubby ParentCubby { get; set; }
        public NVector Point { get; set; }
        /// <summary>
        /// Normal is not checked, so a null normal goes straight to the building's AddPoint.
        /// </summary>
        public NUnitVector Normal { get; set; }

        public override async Task Do()
        {
            // Without a parent or a point, nothing is added and the result is marked false.
            if (ParentCubby == null || Point == null)
            {
                LastResult = false;
                return;
            }

            AddToUndo(await AddPoint());
        }

        public override string Description
        {
            get => Strings.Create_Point;
            // Assignments are ignored, so Description always returns the localized create-point
            // text.
            set { }
        }

        async Task<Cubby> AddPoint()
        {
            Cubby ptCubby = null;
            // A blank or whitespace name is passed on as null.
            if (!string.IsNullOrWhiteSpace(Name))
            {
                ptCubby = Facade.Building.AddPoint(ParentCubby, Name, Point, Normal);
            }
            else
            {
                ptCubby = Facade.Building.AddPoint(ParentCubby, null, Point, Normal);
            }

            RequestDirtSweep();
            return ptCubby;
        }
    }
}
