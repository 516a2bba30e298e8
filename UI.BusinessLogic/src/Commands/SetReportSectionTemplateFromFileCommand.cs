using System;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to set the report section header or footer template via a file
    /// </summary>
    public class SetReportSectionTemplateFromFileCommand : CommandBase
    {
        private ReportSectionToy _reportSection;
        private LayoutTemplateSerializer _template;
        private LoadLayoutTemplateCommand _loadCustomTemplateCommand;
        private SetReportSectionTemplateCommand _setSectionTemplateCommand;

        /// <summary>
        /// Initializes an instance of the SetReportSectionTemplateFromFileCommand class.
        /// </summary>
        public SetReportSectionTemplateFromFileCommand(IFacade facade, ReportSectionToy reportSection, LayoutTemplateSerializer template) : base(facade)
        {
            _reportSection = reportSection;
            _template = template;
        }

        public override async Task Do()
        {
            // Create the new "custom" template using the given file
            _loadCustomTemplateCommand = new LoadLayoutTemplateCommand(
                Facade,
                _template.DrawingVm,
                _template.DrawingItems,
                _template.Name
            );
            // Loading the file makes a new drawing toy as its own undoable nested command.
            await DoNestedCommand(_loadCustomTemplateCommand);

            // If a custom template was created, set the template to the report section|
            if (_loadCustomTemplateCommand.NewDrawingToy != null)
            {
                _setSectionTemplateCommand = new SetReportSectionTemplateCommand(Facade, _reportSection, _loadCustomTemplateCommand.NewDrawingToy);
                await DoNestedCommand(_setSectionTemplateCommand);
                RequestDirtSweep();
            }
        }

        public override async Task Undo()
        {
            // Undone in reverse order: the section assignment first, then the loaded template.
            if (_setSectionTemplateCommand != null)
            {
                await _setSectionTemplateCommand.Undo();
            }

            // Do always creates this command before anything can fail, so Undo assumes it is set.
            await _loadCustomTemplateCommand.Undo();
        }

        public override string Description
        {
            get
            {
                return Localization.Strings.Set_Report_Section_Template;
            }
            set
            {
                // Left Empty
            }
        }
    }
}
