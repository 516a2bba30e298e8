/*
 * Prompt step that runs a construction-creating command and hands the resulting construction to a
 * shared holder and an optional callback. When it begins, it checks whether Ctrl is held, skipping
 * the check in unit tests. If Ctrl is held, the currently selected cubbies become inputs of the
 * new construction. The first new cubby's toy is then stored in the holder and passed to
 * ConstructionAdded.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Prompting;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.Prompting
{
    public class CreateConstructionStep : PromptStepBase
    {
        #region Data Members
        private CreateConstructionCommand _createConstructionCommand;
        private readonly bool _createPlayToy;
        private readonly Cubby _parent;
        #endregion

        #region Exposed Properties
        private ConstructionHolder Holder { get; }
        #endregion

        public CreateConstructionStep(ConstructionHolder holder, bool createPlayToy, Cubby parent = null)
        {
            Holder = holder;
            _createPlayToy = createPlayToy;
            _parent = parent;
        }

        protected override IPromptStep OnMakeCopy()
        {
            // The copy is built with the same _parent, so it creates the construction under the
            // same parent.
            return new CreateConstructionStep(Holder, _createPlayToy, _parent);
        }

        protected override async Task OnBegin()
        {
            var addInputs = false;

            // In unit tests the dispatcher and keyboard are not consulted, so addInputs stays
            // false.
            if (!GARSALIA.Core.Globals.InUnitTest)
            {
                // The key check runs through the injected dispatcher and is awaited before
                // addInputs is read below.
                await GarsaliaLightVmBase.Injector.GetInstance<IDispatcher>().BeginInvoke(() =>
                {
                    addInputs = IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control);
                });
            }

            // Holding Ctrl passes the selected cubbies; otherwise an empty list is passed, never
            // null.
            _createConstructionCommand = new CreateConstructionCommand(Facade, Holder.Behavior, _createPlayToy, _parent, addInputs ? Facade.SelectionManager.SelectedCubbies : new List<Cubby>(), false, null, true);

            await _createConstructionCommand.Run();

            // The as cast yields null if the first new cubby's toy is not a Construction, and that
            // value is what the holder and the callback then receive.
            var con = _createConstructionCommand.FirstNewCubbyCreated.GetToy() as Construction;
            Holder.SetToy(con);
            ConstructionAdded?.Invoke(con);
        }

        public System.Action<Construction> ConstructionAdded { get; set; }
    }
}
