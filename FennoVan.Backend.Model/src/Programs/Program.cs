using System.Linq;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Communication.Messaging.Services.Business;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Programs;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs
{
    /// <summary>
    /// A program is a command that can hold other commands. It sits in a repository's program list.
    /// </summary>
    [TypeMapping(typeof (FennoVan.Core.Data.Programs.Program))]
    public class Program : Command
    {
        internal Program(IModelManager modelManager) : base(modelManager) { }

        internal Program(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId) { }

        public override string DefaultName
        {
            get { return "Program"; }
        }

        public override bool IsLeaf
        {
            get { return false; }
        }

        /// <summary>
        /// With Inside, any commands may be added as children. At any other position, only
        /// programs may be dropped, as siblings in the repository.
        /// </summary>
        public override void Drop(System.Collections.Generic.List<Item> dropItems, DropPosition dropPosition)
        {
            if (dropPosition != DropPosition.Inside)
            {
                // One non-program item rejects the whole drop.
                if (dropItems.Any(item => item as Program == null))
                {
                    return;
                }
            }

            // One item that is not a command rejects the whole drop, so the cast below never
            // yields null.
            if (dropItems.Any(item => item as Command == null))
            {
                return;
            }

            var commands = dropItems.Select(obj => obj as Command).ToList();

            // Program.IsLeaf is always false, so this guard only takes effect in subclasses that
            // override IsLeaf.
            if (dropPosition == DropPosition.Inside && IsLeaf)
            {
                return; 
            }
            if (dropPosition == DropPosition.Inside)
            {
                // Add a command in the program
                Children.AddRange(commands) ;
                return;
            }
            // Before and After drops assume this program has a Repository ancestor.
            Repository repository = this.FindParent<Repository>();
            if (dropPosition == DropPosition.Before)
            {
                // Add a program in the repository above the this program
                repository.Programs.InsertRangeBefore(this, commands);
            }
            else
            {
                // Add a program in the repository after the this program
                repository.Programs.InsertRangeAfter(this, commands);
            }
        }
    }
}
