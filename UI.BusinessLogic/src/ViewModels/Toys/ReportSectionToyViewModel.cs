/*
 * View model for a report section. It shows a container headed by the section's name, a toggle
 * that displays and sets the section's template through a prompt workflow, and a bindable listing
 * the section's inputs. Both constructors call CommonInit, so a deserialized instance also gets
 * its container. The toggle and the inputs bindable are created on the first read and cached, and
 * the bindable is disposed together with the view model.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Localization;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class ReportSectionToyViewModel : ToyViewModel<ReportSectionToy> 

    {
        protected ReportSectionToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            CommonInit();
        }

        public ReportSectionToyViewModel(ReportSectionToy toy, IFacade facade) : 
            base(toy, facade, VisibilityState.Visible)
        {
            CommonInit();
        }

        private void CommonInit()
        {
            // The header is a lambda, so renaming the toy shows in the header without rebuilding
            // the container.
            SectionContentsContainer = new ContainerDetail()
            {
                IsExpanded = true,
                HeaderString = () => Toy.Name
            };
        }

        public override string IconResource => "ReportSectionIcon";

        [Container(Group.SectionContents, Order = 100)]
        public ContainerDetail SectionContentsContainer { get; private set; }

        public DrawingToy Template => Toy.GetSectionTemplateToy();

        /// <summary>
        /// Name is hidden from the property list; the section name still appears as the container
        /// header.
        /// </summary>
        [Property(hide: true, Hide = true)]
        public override ITextValue Name => base.Name;

        private PromptToggleButtonValue _sectionTemplate;
        /// <summary>
        /// The toggle shows the template's name, or None when the section has no template. Clicking
        /// it starts a workflow that selects a template for this section's toy.
        /// </summary>
        [Property(Group.SectionContents, template: "CapsuleToggleLabelLeft", order: 20)]
        public PromptToggleButtonValue SectionTemplate => _sectionTemplate ?? (_sectionTemplate = 
            new PromptToggleButtonValue(() => Facade.PromptingManager, () => Strings.Template, () => Template?.Name ?? Strings.None ,
                DisplayPropertyTooltip.None, HorizontalAlignment.Left){
                    Workflow = () =>
                        new PromptWorkflow(Facade,new SelectTemplateForReportSection(() => Toy), 
                            () => Strings.Set_Report_Section_Template)
                });
        
        private SectionInputsBindable _sectionInputs;
        [Property(Group.SectionContents, template: "ReportItemsTemplate", order: 30)]
        public SectionInputsBindable SectionInputsBindable => _sectionInputs ?? ( _sectionInputs = 
            new SectionInputsBindable(Toy, Facade));

        protected override void OnDispose()
        {
            // The inputs bindable is disposed only if it was ever built; after that, base disposal
            // runs.
            _sectionInputs?.Dispose();
            base.OnDispose();
        }
    }
}
