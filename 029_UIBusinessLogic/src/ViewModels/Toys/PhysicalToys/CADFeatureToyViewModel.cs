using System;
using System.Runtime.Serialization;
using System.Windows;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Components;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ExtensionMethods;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Menus;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.Prompting;
using UI.Graphics;
using UI.Graphics.Complex;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Events;
using UI.Interfaces.Menus;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Localization.Extensions;
using GARSALIA.CAD.Interface;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Graphics;
using GARSALIA.GraphicsPanes.Widgets;
using GARSALIA.Logging;
using GARSALIA.Metrology.Construction;
using GARSALIA.OrientedGeometry;
using AngleType = GARSALIA.Core.Unit.Angle;
using Font = GARSALIA.Graphics.Font;
using Line = GARSALIA.Geometry.Line;
using Point = GARSALIA.Geometry.Point;
using Mat4 = GARSALIA.Geometry.Mat4;
using Vec4 = GARSALIA.Geometry.Vec4;
using System.Security.Permissions;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model for CAD feature toys; it only sets the icon and relies on the base class for
    /// everything else.
    /// </summary>
    [Serializable]
    public class CADFeatureToyViewModel : PhysicalToyViewModel<CADFeatureToy>
    {
        #region Constructors

        // ReSharper disable once UnusedParameter.Local
        protected CADFeatureToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Nothing of its own to save; the base writes all state.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// The toy and facade go straight to the base class; there is no further setup.
        /// </summary>
        public CADFeatureToyViewModel(CADFeatureToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        /// <summary>
        /// CAD features use the surface icon rather than one of their own.
        /// </summary>
        public override string IconResource => "SurfaceIcon";
    }
}
