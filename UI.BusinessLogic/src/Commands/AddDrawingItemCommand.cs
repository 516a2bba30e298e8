/*
 * Wraps a list of toys as items of a drawing. Cross-section cuts are handed to a nested
 * cross-section command. Other metrology building toys go through the drawing item factory, and
 * the cubbies it creates are recorded for undo. Toys of any other type are skipped.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Framework;
using System;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddDrawingItemCommand : CommandWithCubbyResultsBase
    {
        public List<Toy> ToysToWrap { get; set; }
        public DrawingToy DrawingToy { get; set; }
        public override string Description { get => Strings.Add_Drawing_Item; set { } }

        public AddDrawingItemCommand(IFacade facade, DrawingToy drawingToy, List<Toy> toysToWrap) : base(facade)
        {
            ToysToWrap = toysToWrap;
            DrawingToy = drawingToy;
        }

        public override async Task Do()
        {
            foreach (var toy in ToysToWrap)
            {
                if (toy is CrossSectionCutToy cut)
                {
                    // BlockSweeps is set on the nested command; this command requests its own
                    // single sweep after the loop.
                    var cutCmd = new AddDrawingCrossSectionCommand(Facade, DrawingToy, cut) { BlockSweeps = true };

                    await DoNestedCommand(cutCmd);
                }
                else if (toy is MetrologyBuildingToy concreteItemToy)
                {
                    var createdCubbies = DrawingItemFactory.CreateDrawingItemForToy(concreteItemToy, DrawingToy, Facade);
                    AddToUndo(createdCubbies);
                }
            }
            // The sweep is requested even when the list is empty or no toy matched.
            RequestDirtSweep();
        }
    }
}
