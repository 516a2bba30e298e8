using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Command to set the header or footer template of a report section
    /// </summary>
    public class SetReportSectionTemplateCommand : CommandBase
    {
        private readonly ReportSectionToy _reportSection;
        /// <summary>
        /// Holds the template to apply next; after each swap it holds the one just replaced, so Do
        /// and Undo are the same toggle.
        /// </summary>
        private DrawingToy _otherTemplate;

        /// <summary>
        /// Initializes an instance of the SetReportSectionTemplateCommand class
        /// </summary>
        public SetReportSectionTemplateCommand(IFacade facade, ReportSectionToy reportSection, DrawingToy newTemplate = null) : base(facade)
        {
            _reportSection = reportSection;
            _otherTemplate = newTemplate;
        }

        public override async Task Do()
        {
            SwapTemplate();
        }

        public override async Task Undo()
        {
            SwapTemplate();
        }

        private void SwapTemplate()
        {
            var currentTemplate = _reportSection.GetSectionTemplateToy();

            // Prevent Undo/Redo if the templates are identical
            if (currentTemplate == _otherTemplate)
            {
                // Marks the command as having no effect so it is not kept for undo.
                LastResult = false;
                return;
            }

            // Remove the cubby from the data tree
            if (_otherTemplate == null)
            {
                // A null target means the section had no template before, so the template cubby is
                // removed instead of set.
                _reportSection.RemoveChild(_reportSection.GetSectionTemplateCubby(), true);
            }
            // Reassign the cubby back into the data tree
            else
            {
                _reportSection.SetSectionTemplateToy(_otherTemplate);
            }

            // Keeps the replaced template for the next swap.
            _otherTemplate = currentTemplate;
            Facade.Building.OnToyCosmeticChange(_reportSection);
            RequestDirtSweep();
        }

        public override string Description
        {
            get
            {
                return Strings.Set_Report_Section_Template;
            }
            set
            {
                //Purposely left empty
            }
        }
    }
}
