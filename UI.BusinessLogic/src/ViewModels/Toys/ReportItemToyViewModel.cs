/*
 * View model for one report entry. It shows the name and icon of the item that the entry reports,
 * finds the view model of the section that holds the entry, and offers a delete command. The
 * section is reached by going from the entry's first holder to that holder's parent toy. The icon
 * is taken from the reported item's own view model.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class ReportItemToyViewModel : ToyViewModel<ReportItemToy>

    {
        protected ReportItemToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public ReportItemToyViewModel(ReportItemToy toy, IFacade facade) :
            base(toy, facade, VisibilityState.Visible)
        {
        }

        public string ReportedItemName
        {
            // This gives an empty string when the toy, the reported item or that item's name is
            // null.
            get { return Toy?.GetItemToReport()?.Name ?? ""; }
        }

        /// <summary>
        /// The parent toy of the first holder is looked up in the facade. The result is null if the
        /// view model found is not a ReportSectionToyViewModel.
        /// </summary>
        public ReportSectionToyViewModel ReportSectionVm =>
            Facade.ViewModelForToy(Toy.GetFirstHolderOfMe().Parent.GetToy()) as ReportSectionToyViewModel;

        /// <summary>
        /// This is null when there is no reported item or that item has no view model.
        /// </summary>
        public override string IconResource => 
            Facade.ViewModelForToy(Toy?.GetItemToReport())?.IconResource;

        /// <summary>
        /// A new command object is created on every read of this property.
        /// </summary>
        public System.Windows.Input.ICommand Delete =>
            new AsyncDelegateCommand(async r =>
            {

                // The entry's first holder is deleted, not the toy itself, and the default
                // deletion mode is used.
                var command = new DeleteWithCosmeticSweepCommand(Facade,  Toy.GetFirstHolderOfMe().Yield(), DeletionMode.Default);
                await command.Run();
            });
        
        
    }
}
