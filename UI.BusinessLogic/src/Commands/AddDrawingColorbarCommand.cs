/*
 * Creates a DrawingColorBar for every MetrologyBuildingToy in ColorSettingProviders, binding each
 * bar to that toy and to DrawingGraphics. Each bar is added under the drawing ancestor of
 * DrawingGraphics with the colour bar name, and each added cubby is recorded for undo.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Drawings;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingColorbarCommand : CommandWithCubbyResultsBase
    {
        public List<GARSALIA.Data.Framework.Toy> ColorSettingProviders { get; set; }
        public DrawingGraphicalBase DrawingGraphics { get; set; }

        public override string Description
        {
            get => Strings.Add_Drawing_Colorbar;
            set { }
        }

        public AddDrawingColorbarCommand(IFacade facade, List<GARSALIA.Data.Framework.Toy> colorProviders,
            DrawingGraphicalBase drawingGraphics) : base(facade)
        {
            ColorSettingProviders = colorProviders;
            DrawingGraphics = drawingGraphics;
        }

        public override async Task Do()
        {
            // OfType skips any other Toy types, so a list with no building toys adds nothing but
            // still requests a dirt sweep.
            foreach (MetrologyBuildingToy buildingToy in ColorSettingProviders.OfType<MetrologyBuildingToy>())
            {
                DrawingColorBar colorBar = new DrawingColorBar();
                colorBar.SetItemsToy(buildingToy);
                colorBar.SetDrawingGraphicsItem(DrawingGraphics);
                // Every bar gets the same Strings.Color_Bar name.
                AddToUndo(Facade.Building.AddDrawingItemToDrawing(DrawingGraphics.FindDrawingAncestor(), Strings.Color_Bar, colorBar));
            }
            RequestDirtSweep();
        }
    }
}
