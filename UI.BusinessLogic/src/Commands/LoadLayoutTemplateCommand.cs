using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.BusinessLogic.ViewModels.Toys.Drawings.DrawingAnnotationViewModels;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Reports;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class LoadLayoutTemplateCommand : CommandWithCubbyResultsBase
    {
        private readonly string _name;
        private readonly DrawingToyViewModel _drawingToyVm;
        private readonly List<DrawingAnnotationToyViewModel> _drawingItems;
        private readonly NewDrawingSettings _newDrawingSettings;
        public override string Description { get; set; } = Strings.Load_Layout_Template;

        public LoadLayoutTemplateCommand(IFacade facade, DrawingToyViewModel dtvm, List<DrawingAnnotationToyViewModel> items, string name = null, NewDrawingSettings settings = null) : base(facade)
        {
            _drawingToyVm = dtvm;
            _drawingItems = items;
            _name = name;
            _newDrawingSettings = settings;
        }
        public DrawingToy NewDrawingToy { get; set; }

        private static readonly IGarsaliaRichTextBoxHelper RtbHelper = IoC.Current.Container.GetInstance<IGarsaliaRichTextBoxHelper>();
        /// <summary>
        /// Builds a new drawing from the template view models under the Drawings group, and for
        /// quick drawings adds a graphical view.
        /// </summary>
        public override async Task Do()
        {
            // Get or add the group that will hold the new drawing
            var getOrAddCmd = new GetOrAddNamedGroupCommand(this.Facade, this.Facade.Building.Root, _newDrawingSettings?.DrawingType == DrawingType.Drawing ? GroupNodeName.DrawingsNode : GroupNodeName.DrawingsNode);
            await this.DoNestedCommand(getOrAddCmd);
            var parent = getOrAddCmd.ResultNode;

            // Set the Cubby.Data
            if (_newDrawingSettings != null)
            {
                // The type must be set before Restore so the view model restores with the
                // requested drawing type.
                _drawingToyVm.DrawingType = _newDrawingSettings.DrawingType;
            }
            NewDrawingToy = new DrawingToy();
            // The view model is bound to the new data object before Restore, and then registered
            // in the lookup so later code can find the view model for that object.
            _drawingToyVm.RestoreContext(NewDrawingToy, this.Facade);
            _drawingToyVm.Restore();

            this.Facade.AddViewModelsToFossilizedLookup(new Dictionary<Thing, IExposeToy> { { this.NewDrawingToy, _drawingToyVm } });

            // Falls back to the root when the group command gives no node, and to the template
            // name when none was given.
            var cubby = this.Facade.Building.AddDrawing((Thing)parent ?? this.Facade.Building.Root, _name ?? Strings.Template, this.NewDrawingToy);
            AddToUndo(cubby);

            DrawingContentRegionViewModel dcrvm = null;
            // Set the Content (the Data of the children, and the ViewModel of the Contents)
            foreach (var item in _drawingItems)
            {
                // A drawing made from the template does not get its content region as an
                // annotation; the region's bounds are kept to size the graphical view below.
                if (_newDrawingSettings?.DrawingType == DrawingType.Drawing && item is DrawingContentRegionViewModel contentRegion)
                {
                    dcrvm = contentRegion;
                    continue;
                }
                // The annotation type is copied onto the data object before the view model is
                // bound to it.
                var drawingItem = new DrawingAnnotation() { AnnotationType = (int)item.AnnotationType };
                item.RestoreContext(drawingItem, this.Facade);
                item.Restore();
                this.Facade.AddViewModelsToFossilizedLookup(new Dictionary<Thing, IExposeToy> { { drawingItem, item } });
                this.Facade.Building.AddDrawingItemToDrawing(this.NewDrawingToy, item.AnnotationType.GetLocalizationKey().Translate(), drawingItem);

                // Text boxes may hold custom fields; each nested command that registers them is
                // recorded so undo covers it.
                if (item.AnnotationVm as TextBoxAnnotationViewModel is { } val)
                    foreach (var e in RtbHelper.ParseAndRegisterNewCustomFields(this.Facade, val))
                        await DoNestedCommand(e);
            }

            if (_newDrawingSettings?.QuickDrawing ?? false)
            {
                var agvCmd = new AddDrawingGraphicalViewCommand(this.Facade, this.NewDrawingToy);
                // This runs through Do directly, not DoNestedCommand, so this command's undo list
                // does not include it.
                await agvCmd.Do();

                if (dcrvm != null)
                {
                    // Waits until the new toy has a view model, since the bounds can only be set
                    // on that wrapper.
                    var dgvtvm = (DrawingGraphicalViewToyViewModel)this.Facade.WaitForToyToBeWrapped(agvCmd.NewToy);
                    // We have info about the content region, we should apply it to the graphical view we just made
                    dgvtvm.Top = dcrvm.Top;
                    dgvtvm.Left = dcrvm.Left;
                    dgvtvm.Width = dcrvm.Width;
                    dgvtvm.Height = dcrvm.Height;
                }
            }

            RequestDirtSweep();
        }
    }
}
