using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Adds a circular pattern dimension under Parent, or under the building root when Parent is
    /// null.
    /// </summary>
    public class AddCircularPatternDimensionToyCommand : CommandWithToyResult<CircularPatternDimensionToy>
    {
        public Cubby Parent { get; set; }

        public AddCircularPatternDimensionToyCommand(IFacade facade, Cubby parent = null) : base(facade)
        {
            Parent = parent;
        }

        public override async Task Do()
        {
            Cubby newPatternDimensionCubby = Building.AddCircularPatternDimension(Parent ?? Building.Root, Strings.Pattern_Dimension + 1);
            AddToUndo(newPatternDimensionCubby);

            //Create the actual toy and wrapper (so that it gets actual default properties) - otherwise it appears to just be a pattern with no actual measurement (until you edit it)
            newPatternDimensionCubby.GetToy();

            RequestDirtSweep();
        }

        public override string Description { get { return Strings.Create_Pattern_Dimension; } set { } }
    }
}
