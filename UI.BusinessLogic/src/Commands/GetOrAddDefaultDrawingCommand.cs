/*
 * Returns the default drawing of a given drawing type, creating one from the default layout
 * template when none exists or a factory reload is forced. Do first looks for a drawing view model
 * of that type marked Default. If one is found and no reload is forced, Do only sets
 * ResultDrawingToy and changes nothing. Otherwise it loads the serialized template, runs a nested
 * LoadLayoutTemplateCommand and takes that command's new drawing as the result. Undo and Redo are
 * passed on to the nested command when one exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Localization;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class GetOrAddDefaultDrawingCommand : CommandBase
    {
        private readonly DrawingType _drawingType;
        private readonly bool _forceLoadFactoryDefault;
        private LoadLayoutTemplateCommand _loadTemplateCmd;

        public DrawingToy ResultDrawingToy { get; set; }

        public GetOrAddDefaultDrawingCommand(IFacade facade, DrawingType drawingType, bool forceLoadFactoryDefault = false) : base(facade)
        {
            _drawingType = drawingType;
            _forceLoadFactoryDefault = forceLoadFactoryDefault;
        }

        public override async Task Do()
        {
            ResultDrawingToy = Facade.AllToyViewModels.OfType<DrawingToyViewModel>().FirstOrDefault(dtvm => dtvm.DrawingType == _drawingType && dtvm.Default)?.Toy;

            if (_forceLoadFactoryDefault || ResultDrawingToy == null)
            {
                // Load and add a Factory onTarget default drawing
                var layoutTemplateSerial = LayoutTemplateSerializer.LoadDefaultDocument(Facade, _drawingType, _forceLoadFactoryDefault);
                _loadTemplateCmd = new LoadLayoutTemplateCommand(Facade, layoutTemplateSerial.DrawingVm, layoutTemplateSerial.DrawingItems, layoutTemplateSerial.Name);
                await DoNestedCommand(_loadTemplateCmd);

                ResultDrawingToy = _loadTemplateCmd.NewDrawingToy;

                RequestDirtSweep();
            }
        }

        /// <summary>
        /// True only when a nested load ran and created at least one cubby, so a run that just
        /// found the existing default reports nothing to undo.
        /// </summary>
        protected override bool Undoable => (_loadTemplateCmd?.NewCubbiesCreated.Count ?? 0) > 0;

        /// <summary>
        /// Done so the decendent command is also called.
        /// </summary>
        public override async Task Undo()
        {
            if (_loadTemplateCmd != null)
                await _loadTemplateCmd.Undo();
        }

        /// <summary>
        /// Done so the descendent command is also called.
        /// </summary>
        public override async Task Redo()
        {
            if (_loadTemplateCmd != null)
                await _loadTemplateCmd.Redo();

            // This runs even when no template was loaded, so the resulting drawing is marked
            // Default again after redo.
            var wrapper = (DrawingToyViewModel) Facade.WaitForToyToBeWrapped(ResultDrawingToy);
            wrapper.Default = true;
        }

        public override string Description
        {
            get
            {
                // Only AsBuilt, TitlePage and PageTemplate have their own text; any other type
                // falls back to the generic add-drawing string.
                switch (_drawingType)
                {
                    case DrawingType.AsBuilt:
                        return Strings.Add_Default_Drawing;
                    case DrawingType.TitlePage:
                        return Strings.Add_Default_TitlePage;
                    case DrawingType.PageTemplate:
                        return Strings.Add_Default_PageLayout;
                }
                return Strings.Add_Default_Drawing;
            }
            set { }
        }
    }
}
