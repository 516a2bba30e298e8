/*
 * Adds report items to a report section for each reportable toy found in the given toys. A node
 * contributes both itself and its reportable children. A cross-section cut gets a new drawing that
 * holds the cut, and the report item points at that drawing. Any other reportable toy is
 * referenced directly. Each new item can be moved to a requested index, and the section is marked
 * changed after Do, Undo and Redo so reporting refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Interfaces.Reports;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddReportItemCommand : CommandWithToyResult<ReportItemToy>
    {
        public List<Toy> ToysToWrap { get; set; }
        public ReportSectionToy ReportSectionToy { get; set; }
        public int Index { get; set; }
        public override string Description { get => Strings.Add_Report_Item; set { } }

        public AddReportItemCommand(IFacade facade, ReportSectionToy reportSectionToy, IEnumerable<Toy> toysToWrap, int index = -1) : base(facade)
        {
            // A null argument becomes an empty list, which makes Do report failure rather than
            // throw.
            ToysToWrap = toysToWrap?.ToList() ?? new List<Toy>();
            ReportSectionToy = reportSectionToy;
            // An index of -1 or lower leaves items where AddReportItem puts them; zero or more
            // moves them there.
            Index = index;
        }

        public override async Task Do()
        {
            var toysToAdd = GetReportableToys(ToysToWrap, Facade);
            if (!toysToAdd.Any())
            {
                // Signals failure without adding any undo entries.
                LastResult = false;
                return;
            }

            foreach (var reportableToy in toysToAdd)
            {
                //Add Drawing
                if (reportableToy is CrossSectionCutToy cutToy)
                {
                    // The drawing is named from the cut name, a space and the drawing text, with 1
                    // appended.
                    var addDrawingCmd = new AddDrawingCommand(Facade, new NewDrawingSettings {DrawingType = DrawingType.Drawing, NewDrawingName = cutToy.Name + " " + Strings.Drawing + 1 });
                    await DoNestedCommand(addDrawingCmd);
                    
                    //Add Reference
                    var newReferenceCub = Facade.Building.AddReportItem(ReportSectionToy, string.Format(Strings.NameWithInstanceCount, reportableToy.Name, reportableToy.GetCubbiesWhoHoldMe().Count), addDrawingCmd.NewDrawingToy);
                    // The item name combines the toy name with how many cubbies hold it, counted
                    // before the item is added.
                    AddToUndo(newReferenceCub);
                    
                    // Moved before the cut is attached to the drawing, so the index reflects
                    // insertion order.
                    await MoveToProperIndexIfNeeded(newReferenceCub);

                    var addReferenceToDrawingCmd = new AddDrawingCrossSectionCommand(Facade, addDrawingCmd.NewDrawingToy, cutToy);
                    await DoNestedCommand(addReferenceToDrawingCmd);
                }
                else
                {
                    //Add Reference 
                    var newReferenceCub = Facade.Building.AddReportItem(ReportSectionToy, string.Format(Strings.NameWithInstanceCount, reportableToy.Name, reportableToy.GetCubbiesWhoHoldMe().Count), reportableToy as MetrologyBuildingToy);
                    AddToUndo(newReferenceCub);

                    await MoveToProperIndexIfNeeded(newReferenceCub);
                }
            }

            //Completely dirty the report to force Reporting to be updated
            Building.OnToyCosmeticChange(ReportSectionToy);

            RequestDirtSweep();
        }

        private async Task MoveToProperIndexIfNeeded(Cubby newCub)
        {
            // Move New toy to correct index
            if (Index > -1)
            {
                var moveCmd = new MoveCommand(Facade, newCub.Yield(), ReportSectionToy, false, Index);
                await DoNestedCommand(moveCmd);
                // Advances so the next item lands after this one; starting at 2 with three toys,
                // they end up at 2, 3 and 4.
                Index++;
            }
        }

        public override async Task Undo()
        {
            await base.Undo();
            // Marks the section changed again so reporting reflects the removed items.
            Building.OnToyCosmeticChange(ReportSectionToy);
        }

        public override async Task Redo()
        {
            await base.Redo();
            Building.OnToyCosmeticChange(ReportSectionToy);
        }

        /// <summary>
        /// Collects every toy that the report provider factory can handle. A node is searched
        /// through its child toys and drilled containers, and the node itself is also checked.
        /// Distinct drops a toy reached both directly and as a child, so it is added only once.
        /// </summary>
        public static List<Toy> GetReportableToys(IEnumerable<Toy> sourceToys, IFacade facade)
        {
            var factory = GarsaliaLightVmBase.Injector.GetInstance<IReportProviderFactory>();
            var toysToAdd = new List<Toy>();
            foreach (var toy in sourceToys)
            {
                if (toy is Node node)
                {
                    foreach (var rToy in node.GetChildToysAndDrillContainers())
                    {
                        if (factory.GetNewProviderFromObjectType(rToy, facade) != null)
                        {
                            toysToAdd.Add(rToy);
                        }
                    }
                }

                if (factory.GetNewProviderFromObjectType(toy, facade) != null)
                {
                    toysToAdd.Add(toy);
                }
            }
            return toysToAdd.Distinct().ToList();
        }
    }
}
