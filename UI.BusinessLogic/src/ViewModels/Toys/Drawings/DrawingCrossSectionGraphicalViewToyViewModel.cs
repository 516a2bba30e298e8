/*
 * This view model shows a cross-section cut inside a drawing. It seeds its graphic settings from
 * the cut's view model, or from the default cross-section settings when the cut has none. The
 * camera state is filled in later, once a graphics pane is attached, using the cut's view model
 * and that pane. The object filter is rooted at the cubby that holds the cut toy.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.Interfaces;
using UI.Interfaces.Graphics;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    /// <summary>
    /// Class containing UI elements for a drawing cross section graphical view
    /// </summary>
    [Serializable]
    public class DrawingCrossSectionGraphicalViewToyViewModel : DrawingGraphicalBaseToyViewModel
    {
        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected DrawingCrossSectionGraphicalViewToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override string IconResource => "DrawingIcon";

        public DrawingCrossSectionGraphicalViewToyViewModel(DrawingCrossSectionGraphicalView toy, IFacade facade) : base(toy, facade)
        {
            // A missing cut view model gives null settings through the null-conditional. A view
            // model of another type makes the cast throw.
            GraphicSettings cutGraphicsettings = (GraphicSettings)((CrossSectionCutToyViewModel)facade.ViewModelForToy(toy.TypedItemToy))?.GraphicSettings;

            // A new GraphicSettings instance is built from the cut's settings instead of reusing
            // the cut's instance.
            _graphicSettings = cutGraphicsettings != null ? new GraphicSettings(cutGraphicsettings) : CrossSectionCutToyViewModel.DefaultCrossSectionGraphicSettings();

            
        }

        /// <summary>
        /// Unlike the other constructor, this one does not seed _graphicSettings from the cut; its
        /// state comes from Set(source).
        /// </summary>
        public DrawingCrossSectionGraphicalViewToyViewModel(DrawingCrossSectionGraphicalView toy, IFacade facade, DrawingCrossSectionGraphicalViewToyViewModel source) : base(toy, facade)
        {
            Set(source);
        }

        public DrawingCrossSectionGraphicalView TypedToy => Toy as DrawingCrossSectionGraphicalView;

        public override void SetGraphicsPane(IGraphicsPaneViewModel paneViewModel, bool inReport)
        {
            base.SetGraphicsPane(paneViewModel, inReport);
            
            // The camera is computed only when none is set yet, so a copied or restored camera is
            // kept.
            if (_graphicSettings.CameraState == null)
            {
                var ncTvm = (CrossSectionCutToyViewModel) Facade.WaitForToyToBeWrapped(TypedToy.TypedItemToy);
                // The base call must run first because it supplies _graphicsPaneViewModel, whose
                // pane is used here.
                _graphicSettings.CameraState = ncTvm.GetUpdatedCrossSectionCameraState(true, _graphicsPaneViewModel.GraphicsPane);
            }
        }

        public override DrawingItemCopyContainer MakeCopy()
        {
            var container = new DrawingItemCopyContainer
            {
                ViewModel = new DrawingCrossSectionGraphicalViewToyViewModel(Toy as DrawingCrossSectionGraphicalView, Facade, this),
                Toy = new DrawingCrossSectionGraphicalView
                {
                    Name = Toy.Name,
                    ItemsToy = (Toy as DrawingCrossSectionGraphicalView)?.ItemsToy
                }
            };
            return container;
        }

        /// <summary>
        /// The filter root is the cubby that first holds the cut toy, obtained through
        /// WaitForCubbyToBeWrapped.
        /// </summary>
        public override CubbyViewModel RootCubbyVmForFilter => (CubbyViewModel) Facade.WaitForCubbyToBeWrapped(TypedToy.TypedItemToy.GetFirstHolderOfMe());
    }

}
