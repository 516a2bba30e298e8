/*
 * Opens the offset-copies dialog for one selected physical toy. The same filter decides whether
 * the command is enabled and which toy the dialog receives: exactly one context toy, which must be
 * a valid PhysicalToy and not a CADToy.
 */
using System.Collections.Generic;
using GARSALIA.Geometry;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class MakeOffsetCopiesUserAction : UserAction, IMenuUserAction
    {
        protected override async Task OnExecute()
        {
            var vm = new MakeOffsetCopiesViewModel(Facade.Building.Root, false);
            vm.SetToy(GetDesiredToy());
            await vm.Show();
        }

        protected override bool OnCanExecute()
        {
            return GetDesiredToy() != null;
        }

        private PhysicalToy GetDesiredToy()
        {
            List<Toy> contextToys = ContextToys;
            // For example, one valid CADToy, one invalid PhysicalToy, or two selected toys all
            // give null and disable the command.
            if (contextToys.Count != 1 || !(contextToys[0] is PhysicalToy toy) || !toy.Valid || toy is CADToy)
                return null;

            return toy;
        }

        public override string MenuTitle => Strings.MakeOffsetCopies;
    }
}
