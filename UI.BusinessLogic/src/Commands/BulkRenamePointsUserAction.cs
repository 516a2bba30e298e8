/*
 * Offers a "Rename Points" menu action that is enabled only when exactly one toy view model is in
 * context and it has point toys among its child toys and drill containers. Running it opens a
 * `BulkRenameViewModel` on those points without waiting for the dialog.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class BulkRenamePointsUserAction : UserAction
    {
        public BulkRenamePointsUserAction(IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            var bulkRenameVm = new BulkRenameViewModel(Facade, new List<Toy>(GetChildPointToys()));
            bulkRenameVm.ShowAndForget();
        }

        /// <summary>
        /// Returns null when zero or several toy view models are in context; callers treat null and
        /// an empty list alike.
        /// </summary>
        private List<PointToy> GetChildPointToys()
        {
            var list = ContextToyViewModels;
            if (list.Count == 1)
            {
                return list.First().GetToy().GetSpecificChildToysAndDrillContainers<PointToy>().ToList();
            }
            return null;
        }

        protected override bool OnCanExecute()
        {
            var pts = GetChildPointToys();
            return pts != null && pts.Any();
        }

        public override string MenuTitle
        {
            get { return Strings.Rename_Points; }
        }

        public override int Priority
        {
            get { return 185; }
        }
    }
}
