/*
 * This view model sizes a drawing colorbar and places it at the drawing's top-right. Each sibling
 * colorbar is shifted left by its index among the drawing's direct colorbar children. It adds no
 * serialized state beyond the base class. MakeCopy pairs a copied view model with a new
 * DrawingColorBar that reuses the original's ItemsToy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.DisplayProperties;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    /// <summary>
    /// Class containing UI elements for a drawing colorbar
    /// </summary>
    [Serializable]
    public class DrawingColorBarToyViewModel : DrawingItemWithToyViewModel
    {
        /// <summary>
        /// Used both as the initial width and as the horizontal step between sibling colorbars.
        /// </summary>
        private const int InitialColorbarWidth = 110;

        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected DrawingColorBarToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override string IconResource => "DrawingIcon";

        public DrawingColorBarToyViewModel(DrawingColorBar toy, IFacade facade) : base(toy, facade)
        {
            // FirstWrap is cleared at construction.
            FirstWrap = false;
        }

        public DrawingColorBarToyViewModel(DrawingColorBar toy, IFacade facade, DrawingColorBarToyViewModel source) : this(toy, facade)
        {
            Set(source);
        }

       

        public override void InitializePositionAndSize()
        {
            Width = InitialColorbarWidth;

            // Alignment runs after the width is set, so the right-aligned Left reflects the 110
            // width.
            CalculatePositionAndSize(HorizontalAlignment.Right, VerticalAlignment.Top, false);

            List<DrawingColorBar> colorbars = Toy.FindDrawingAncestor()?.GetDirectChildToys().OfType<DrawingColorBar>().ToList();
            if (colorbars != null)
            {
                // Example: if aligned Left is 800, the third colorbar (index 2) moves to 800 - 220
                // = 580.
                Left -= colorbars.IndexOf((DrawingColorBar)Toy) * InitialColorbarWidth;
            }            

            // Keeps colorbars on the page. With Left 800 and index 8, the result would be -80,
            // which is clamped to 0, so that colorbar overlaps others at the left edge.
            Left = Math.Max(0, Left);
        }

        public IProvideColorizationSettingsViewModel Colorizer => ItemToyViewModel as IProvideColorizationSettingsViewModel;

        public override DrawingItemCopyContainer MakeCopy()
        {
            // The copied toy references the same ItemsToy as the original.
            var container = new DrawingItemCopyContainer
            {
                ViewModel = new DrawingColorBarToyViewModel(Toy as DrawingColorBar, Facade, this),
                Toy = new DrawingColorBar
                {
                    Name = Toy.Name,
                    ItemsToy = (Toy as DrawingColorBar)?.ItemsToy
                }
            };
            return container;
        }
    }
}
