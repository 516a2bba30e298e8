/*
 * Aligns selected drawing items along one edge or centre line, either to the items' own extent or
 * to the page. Do resolves the drawing and item view models and picks a target coordinate for the
 * chosen alignment. It then builds one property-set command per item for Top or Left. These are
 * run as a single nested MultiCommand, which Undo reverses as one step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.UI;
using UI.Localization;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AlignDrawingItemsCommand : CommandBase
    {

        private DrawingToy _drawingToy;
        private List<DrawingItemBase> _drawingItems;
        private AlignmentType _alignmentType;
        /// <summary>
        /// True aligns to the extremes of the selected items, false to the page working space; Do
        /// forces it to false when only one item resolves, because aligning one item to itself
        /// would not move it.
        /// </summary>
        private bool _alignToItems;

        /// <summary>
        /// Stays null when Do finds nothing to align, which makes Undo do nothing.
        /// </summary>
        private MultiCommand _finalCommand;

        public AlignDrawingItemsCommand(IFacade facade, DrawingToy toy, List<DrawingItemBase> items, AlignmentType alignType, bool alignToItems) : base(facade)
        {
            _drawingToy = toy;
            _drawingItems = items;
            _alignmentType = alignType;
            _alignToItems = alignToItems;
        }

        public override async Task Do()
        {
            var drawingToyVm = Facade.ViewModelForToy(_drawingToy) as DrawingToyViewModel;
            // Items whose view model is not a drawing item view model are dropped, so the count
            // checks below use only resolvable items.
            var drawingItems = _drawingItems?.Select(d => Facade.ViewModelForToy(d) as DrawingItemBaseToyViewModel).Where(dvm => dvm != null).ToList();
            if (drawingItems != null && drawingItems.Any() && drawingToyVm != null)
            {
                var commands = new List<ICommandBase>();
                if (_alignToItems && drawingItems.Count() == 1)
                    _alignToItems = false;

                // Page margins are used for the Top, Left, Bottom and Right page targets, but not
                // for Middle and Center, which use the page centre.
                var pageMargin = IoC.GetInstance<IThicknessService>().ToThickness(drawingToyVm.PageMargin);

                switch (_alignmentType)
                {
                    case AlignmentType.Top:
                        double top = 0;
                        if (_alignToItems)
                            top = drawingItems.OrderBy(s => s.Top).FirstOrDefault().Top;
                        else
                            top = drawingToyVm.WorkingSpace.Top + pageMargin.Top;

                        foreach (var item in drawingItems)
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Top"), item.Toy, (toyVm) => toyVm, top));
                        break;
                    case AlignmentType.Left:
                        double left = 0;
                        if (_alignToItems)
                            left = drawingItems.OrderBy(s => s.Left).FirstOrDefault().Left;
                        else
                            left = drawingToyVm.WorkingSpace.Left + pageMargin.Left;

                        foreach (var item in drawingItems)
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Left"), item.Toy, (toyVm) => toyVm, left));
                        break;
                    case AlignmentType.Middle:
                        double middle = 0;
                        if (_alignToItems)
                        {
                            var minTop = drawingItems.OrderBy(s => s.Top).FirstOrDefault();
                            var maxBottom = drawingItems.OrderByDescending(s => s.Top + s.Height).FirstOrDefault();

                            // Middle is halfway between the topmost top and the lowest bottom.
                            // Items (Top 10, Height 20) and (Top 50, Height 30) give (10 + 50 +
                            // 30) / 2 = 45.
                            middle = (minTop.Top + maxBottom.Top + maxBottom.Height) / 2;
                        }
                        else
                            middle = drawingToyVm.WorkingSpace.Top + drawingToyVm.PageHeight / 2;

                        foreach (var item in drawingItems)
                        {
                            // The item's Top cancels, leaving middle minus half the height; the
                            // item of height 20 is set to Top 35 so its centre sits at 45.
                            var dif = (item.Top + middle) - (item.Top + item.Height / 2);
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Top"), item.Toy, (toyVm) => toyVm, dif));
                        }

                        break;
                    case AlignmentType.Center:
                        double center = 0;
                        if (_alignToItems)
                        {
                            var minLeft = drawingItems.OrderBy(s => s.Left).FirstOrDefault();
                            var maxRight = drawingItems.OrderByDescending(s => s.Left + s.Width).FirstOrDefault();

                            // Center works like Middle on the horizontal axis: halfway between the
                            // leftmost left edge and the furthest right edge.
                            center = (minLeft.Left + maxRight.Left + maxRight.Width) / 2;
                        }
                        else
                            center = drawingToyVm.WorkingSpace.Left + drawingToyVm.PageWidth / 2;

                        foreach (var item in drawingItems)
                        {
                            var dif = (item.Left + center) - (item.Left + item.Width / 2);
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Left"), item.Toy, (toyVm) => toyVm, dif));
                        }
                        break;
                    case AlignmentType.Bottom:
                        double bottom = 0;
                        if (_alignToItems)
                        {
                            var maxBottom = drawingItems.OrderByDescending(s => s.Top + s.Height).FirstOrDefault();
                            // The lowest bottom edge is the target; items keep their heights and
                            // are moved so their bottoms meet it.
                            bottom = maxBottom.Top + maxBottom.Height;
                        }
                        else
                            bottom = drawingToyVm.WorkingSpace.Top + drawingToyVm.PageHeight - pageMargin.Bottom;

                        foreach (var item in drawingItems)
                        {
                            // Top is set to bottom minus the item's height; with bottom 100 and
                            // height 30 the item's Top becomes 70.
                            var dif = bottom - item.Height;
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Top"), item.Toy, (toyVm) => toyVm, dif));
                        }
                        break;
                    case AlignmentType.Right:
                        double right = 0;
                        if (_alignToItems)
                        {
                            var maxRight = drawingItems.OrderByDescending(s => s.Left + s.Width).FirstOrDefault();
                            // Right mirrors Bottom on the horizontal axis: Left is set to the
                            // target minus the item's width.
                            right = maxRight.Left + maxRight.Width;
                        }
                        else
                            right = drawingToyVm.WorkingSpace.Left + drawingToyVm.PageWidth - pageMargin.Right;

                        foreach (var item in drawingItems)
                        {
                            var dif = right - item.Width;
                            commands.Add(new SetViewModelPropertyCommand(Facade, item.GetPropOrField("Left"), item.Toy, (toyVm) => toyVm, dif));
                        }
                        break;
                    default:
                        break;
                }

                // Bundling every per-item change in one MultiCommand makes the whole alignment
                // undo together, through the Undo below.
                _finalCommand = new MultiCommand(Facade, commands, Strings.Align_Drawing_Items);
                await DoNestedCommand(_finalCommand);
            }
        }

        public override async Task Undo()
        {
            if (_finalCommand != null)
                await _finalCommand.Undo();
        }

        public override string Description { get => Strings.Align_Drawing_Items; set { } }
    }
}
