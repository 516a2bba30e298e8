/*
 * Sets an alignment active or inactive through the building. It keeps the alignments returned by
 * that call so Undo can set them back. Both Do and Undo then request a dirt sweep and send a
 * cosmetic change for each construction found beneath the alignment.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using _Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetAlignmentActiveCommand : CommandBase
    {
        public Alignment Alignment { get; }
        public bool IsActive { get; }

        public override string Description { get; set; } = _Strings.Make_Alignment_Active;
        public List<Alignment> previouslyActive;

        public SetAlignmentActiveCommand(IFacade facade, Alignment alignment, bool isActive): base(facade)
        {
            Alignment = alignment;
            IsActive = isActive;
        }

        public override async Task Do()
        {
            // Whatever the building returns is copied into a list. A null result leaves the field
            // null, and Undo then has nothing to restore.
            previouslyActive = Facade.Building.SetAlignmentActive(Alignment, IsActive)?.ToList();
            RequestDirtSweep();
            CosmeticChangeConstructionChildren();
        }

        private void CosmeticChangeConstructionChildren()
        {
            var children = Alignment.GetSpecificChildToysAndDrillContainers<Construction>();
            if (children.Any())
            {
                foreach (var child in children)
                {
                    Facade.Building.OnToyCosmeticChange(child);
                }
            }
        }

        public override async Task Undo()
        {
            if (previouslyActive != null && previouslyActive.Any())
            {
                foreach (var item in previouslyActive)
                {
                    // The returned alignments are set to the command's requested state. After
                    // that, the command's own alignment receives the opposite state.
                    Facade.Building.SetAlignmentActive(item, IsActive);
                }
            }
            Facade?.Building?.SetAlignmentActive(Alignment, !IsActive);
            RequestDirtSweep();
            CosmeticChangeConstructionChildren();
        }
    }
}
