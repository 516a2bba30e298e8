/*
 * Adds an Edit button to a report item's options. The click handler finds the parent
 * ReportItemToy, takes the item it reports, and passes that item as a DrawingToy to the injected
 * drawing manager's editor. The handler returns null, so no command is produced.
 */
namespace UI.BusinessLogic.ViewModels.Toys.ReportOptions
{
    using System;
    using System.Runtime.Serialization;

    using GARSALIA.Core;
    using GARSALIA.Data.Metrology;

    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Helpers;
    using UI.BusinessLogic.Mapping;
    using UI.Interfaces.Data;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class TemplateReportItemOptionsViewModel : ReportItemOptionsToyViewModel
    {
        public TemplateReportItemOptionsViewModel(ReportItemOptionsToy toy, IFacade facade) : base(toy, facade)
        {
        }

        /// <summary>
        /// Nothing of its own is stored, so deserialization is left entirely to the base.
        /// </summary>
        protected TemplateReportItemOptionsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        { 
        }

        private ButtonValue _editTemplate;

        [Property(Group.None, true, 0, "ButtonNoLabel", CompositeGroup.None, false)]
        public ButtonValue EditTemplate
        {
            get
            {
                if(_editTemplate == null)
                {
                    _editTemplate = new ButtonValue(() =>Strings.Edit, () => Strings.Edit, DisplayPropertyTooltip.None, HorizontalAlignment.Left);
                    _editTemplate.OnUserClicked = () =>
                    {
                        var reportItem = Toy.GetParent() as ReportItemToy;
                        // If the parent is not a ReportItemToy, or its item is not a DrawingToy,
                        // the null-conditional and as-casts pass null to ShowEditor.
                        Injector.GetInstance<UI.Interfaces.Reports.IDrawingManager>().ShowEditor(reportItem?.GetItemToReport() as DrawingToy);
                        // Opening the editor is done directly, so no command is handed back.
                        return null;
                    };
                }

                return _editTemplate;
            }
        }


    }
}
