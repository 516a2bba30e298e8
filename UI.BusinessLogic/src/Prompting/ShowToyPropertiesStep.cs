using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Prompting;
using UI.Interfaces.Settings;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Shows the properties of a set of toys in the property panel when the prompt step begins.
    /// </summary>
    public class ShowToyPropertiesStep : PromptStepBase
    {
        /// <summary>
        /// Evaluated only when the step begins, so a copy made earlier still sees the toys current
        /// at that moment.
        /// </summary>
        protected readonly Func<IEnumerable<Toy>> toys;
        public ShowToyPropertiesStep(Func<IEnumerable<Toy>> toys)
        {
            this.toys = toys;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new ShowToyPropertiesStep(toys);
        }

        protected override async Task OnBegin()
        {
            IEnumerable<Toy> theToys = toys();
            // The panel view model exists only after the properties pane is opened, so it is
            // opened first; opening may not create it at once, hence the null-conditional below.
            if (Facade.PropertyPanelViewModel == null)
            {
                GarsaliaLightVmBase.Injector.GetInstance<IWorkspaceManager>().OpenPanel(PaneType.PropertyMap);
            }
            // Toys that have no wrapping view model are dropped rather than passed to the panel as
            // null.
            var vms = theToys.Select(toy => Facade.WaitForToyToBeWrapped(toy)).Where(vm => vm != null).ToList();
            Facade.PropertyPanelViewModel?.LoadItems(vms);
        }
    }
}
