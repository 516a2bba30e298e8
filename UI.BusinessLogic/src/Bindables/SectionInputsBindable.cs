/*
 * Backs a report section's inputs panel with two parts. One is a toggle that starts a prompting
 * workflow for adding items to the section; the other is a text summary of the current selection.
 * Facade and SelectedItems come from the base class. GetItemsToLoad turns the selected report
 * items into view models of their report options for loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;

namespace UI.BusinessLogic.Bindables
{
    public class SectionInputsBindable : ReportInputsBindableBase
    {
        #region fields

        private readonly ReportSectionToy _sectionToy;
        private PromptToggleButtonValue _addInputs;
        private TextValue _selectedSectionInputsDisplay;

        #endregion

        #region Constructor

        public SectionInputsBindable(ReportSectionToy sectionToy, IFacade facade)
            : base(facade, sectionToy)
        {
            // The section is stored before UpdateReportItemOptionsVm is called.
            _sectionToy = sectionToy;
            UpdateReportItemOptionsVm();
        }
        #endregion

        #region public properties

        [Refreshable]
        public PromptToggleButtonValue AddInputs
        {
            get
            {
                if(_addInputs == null)
                {
                    _addInputs = new PromptToggleButtonValue(() => Facade.PromptingManager,
                        null,
                        null,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Left)
                    {
                        EnabledCheck = () => !Facade.PromptingManager.PromptingActive,
                        Workflow = () =>
                        {
                            // The step gets the section through a lambda rather than as a stored
                            // value.
                            var step = new AddItemToReportStep(() => _sectionToy);
                            return new PromptWorkflow(Facade, step, () => Localization.Strings.Add_Report_Items);
                        }
                    };
                }

                return _addInputs;
            }
        }

        [Refreshable]
        public TextValue SelectedSectionInputsDisplay
        {
            get
            {
                if(_selectedSectionInputsDisplay == null)
                {
                    _selectedSectionInputsDisplay = new TextValue(() => Facade,
                        () => string.Empty,
                        DisplayPropertyTooltip.None,
                        false)
                    {
                        DataSource = () =>
                        {
                            StringBuilder sb = new StringBuilder(Localization.Strings.ReportOptions);
                            // With no items the text is empty. With one item named X it is the
                            // ReportOptions text followed by " [X]". With three it is the
                            // ReportOptions text followed by the localized count format filled
                            // with 3.
                            switch(SelectedItems.Count)
                            {
                                case 0:
                                    return string.Empty;

                                case 1:
                                    sb.Append($" [{(SelectedItems[0].ToyViewModel as IExposeToy).GetToy().Name}]");
                                    return sb.ToString();

                                default:
                                    sb.Append($" {string.Format(Localization.Strings.__0__items_, SelectedItems.Count)}");
                                    return sb.ToString();
                            }
                        },
                        VisibilityCheck = () => SelectedItems.Any()
                    };
                }

                return _selectedSectionInputsDisplay;
            }
        }
        #endregion

        #region overrides


        protected override IEnumerable<object> GetItemsToLoad()
        {
            // Each selected item is read as a ReportItemToy and replaced by the view model of its
            // report options. ToList fixes the result when the method is called.
            return SelectedItems
                .Select(s => Facade.ViewModelForToy(((ReportItemToy)(s as IExposeToy).GetToy()).GetReportOptions()))
                .ToList();
        }
        #endregion
    }

}
