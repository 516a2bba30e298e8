/*
 * A report-sections version of the base panel that keeps the ReportToy. It offers a command that
 * runs AddReportSectionCommand on that toy, and it fills the sub panel with the facade's toy view
 * model for each selected item.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public class ReportSectionsBindable : ReportInputsBindableBase
    {
        private readonly ReportToy _reportToy;

        public ReportSectionsBindable(ReportToy reportToy, IFacade facade)
            : base(facade, reportToy)
            => _reportToy = reportToy;

        /// <summary>
        /// A new command is built on each get, and each run adds a section to the same report toy.
        /// </summary>
        public ICommand AddSection => new DelegateCommand(async () =>
                                                          {
                                                              var c = new AddReportSectionCommand(Facade, _reportToy);
                                                              await c.Run();
                                                          });

        /// <summary>
        /// The result is lazy and maps each selected item to its toy's view model, one for one.
        /// </summary>
        protected override IEnumerable<object> GetItemsToLoad() => SelectedItems
                                                                  .Select(c => Facade.ViewModelForToy(c.GetToy()));
    }
}
