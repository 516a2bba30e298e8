/*
 * Undoable command that sets the ObjectColor of a point group toy. Do and Undo both go through
 * SetColor. SetColor stores the current color before overwriting it, tells the building about the
 * cosmetic change and requests a redraw of the view models of the group's direct child point toys.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to set the color of a <see cref="PhysicalToy"/>
    /// </summary>
    public class SetPointGroupColorCommand : CommandBase
    {
        /// <summary>
        /// Creates the command
        /// </summary>
        public SetPointGroupColorCommand(IFacade facade, PointGroupToy pointGroupToy, Color newColor)
            : base(facade)
        {
            _pointGroupToy = pointGroupToy;
            _newColor = newColor;
        }

#pragma warning disable 114
        /// <inheritdoc />
        public override async Task Do()
#pragma warning restore 114
        {
            SetColor(_newColor);
        }

#pragma warning disable 114
        /// <inheritdoc />
        public override async Task Undo()
#pragma warning restore 114
        {
            SetColor(_previousColor);
        }

        private void SetColor(Color newColor)
        {
            // The old color is recaptured on every call, so each call swaps it with the stored
            // one. For example, Do with red over blue stores blue; Undo then restores blue and
            // stores red.
            _previousColor = _pointGroupToy.ObjectColor;
            _pointGroupToy.ObjectColor = newColor;

            // Children without a view model are filtered out. ToList evaluates the lookup now,
            // before the cosmetic-change notification runs.
            var ptVms = _pointGroupToy.GetDirectChildToys().OfType<PointToy>()
                .Select(childPt => (PointToyViewModel)Facade.ViewModelForToy(childPt)).Where(vm => vm != null)
                .ToList(); // Save for later

            Facade.Building.OnToyCosmeticChange(_pointGroupToy);
            Facade.RequestGraphicsUpdateForObjects(ptVms);
        }


        #region Descriptions

        /// <inheritdoc />
        public override string Description { get => Strings.SetColorText; set { } }

        #endregion Descriptions


        #region Private Data Members

        private readonly PointGroupToy _pointGroupToy;
        /// <summary>
        /// Holds the color that the most recent SetColor call replaced.
        /// </summary>
        private Color _previousColor;
        private readonly Color _newColor;

        #endregion Private Data Members
    }
}
