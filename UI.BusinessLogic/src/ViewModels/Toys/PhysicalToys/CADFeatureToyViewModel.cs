/*
 * Wraps a CAD feature toy for the UI without adding any settings of its own. Both constructors and
 * the serialization writer only forward to the generic physical-toy base, and the icon key is the
 * only other override. Property-panel entries, callouts and persisted state for these toys
 * therefore come from the base class. Any field added here would need both the serialization
 * constructor and GetObjectData extended to survive a save and reload.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using Line = GARSALIA.Geometry.Line;
using Point = GARSALIA.Geometry.Point;
using System.Security.Permissions;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class CADFeatureToyViewModel : PhysicalToyViewModel<CADFeatureToy>
    {
        #region Constructors

        // ReSharper disable once UnusedParameter.Local
        protected CADFeatureToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public CADFeatureToyViewModel(CADFeatureToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        /// <summary>
        /// CAD features share the surface icon key.
        /// </summary>
        public override string IconResource => "SurfaceIcon";
    }
}
