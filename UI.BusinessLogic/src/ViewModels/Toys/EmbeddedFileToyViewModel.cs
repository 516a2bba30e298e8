/*
 * View model for an embedded-file toy. It is created hidden and appends an extract-embedded-files
 * action to the base context menu.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class EmbeddedFileToyViewModel : ToyViewModel<EmbeddedFileToy>
    {
        protected EmbeddedFileToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Unlike the folder and data-fields view models, this one starts with Hidden visibility.
        /// </summary>
        public EmbeddedFileToyViewModel(EmbeddedFileToy fileToy, IFacade facade) : base(fileToy, facade, VisibilityState.Hidden)
        {
        }

        public override string IconResource => "EmbeddedFileIcon";

        public override List<IUserAction> GetMenuItems()
        {
            var menuItems = base.GetMenuItems();
            // The action is appended after the base items, so it appears last in the menu.
            menuItems.Add(new ExtractEmbeddedFilesUserAction(Facade));
            return menuItems;
        }
    }
}
