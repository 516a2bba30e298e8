/*
 * This region is kept inside its drawing's page working space. It is reset at construction to
 * start at the working-space origin with the page width and height. Every move clamps its origin,
 * then its size. It is always visible when the drawing is read-only, and it produces no copy
 * container.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.Interfaces;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys.Drawings
{
    /// <summary>
    /// Class containing UI functions for a drawing item
    /// </summary>
    [Serializable]
    public class DrawingContentRegionViewModel : DrawingAnnotationToyViewModel
    {
        /// <summary>
        /// Deserialization constructor
        /// </summary>
        protected DrawingContentRegionViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public DrawingContentRegionViewModel(DrawingAnnotation toy, IFacade facade)
            : base(toy, facade)
        {
            ResetPosition();
        }

        /// <summary>
        /// A read-only drawing forces the region visible whatever its stored state; the setter
        /// still stores the value in the base class.
        /// </summary>
        public override VisibilityState VisibilityState
        {
            get
            {
                if (GetDrawingToyViewModel()?.ReadOnly ?? false)
                {
                    return VisibilityState.Visible;
                }
                else
                {
                    return base.VisibilityState;
                }
            }
            set => base.VisibilityState = value;
        }

        public override void OnPositionChanged(bool sweep = false)
        {
            // With no drawing view model, no clamping happens and the move passes straight to the
            // base class.
            DrawingToyViewModel dtvm = GetDrawingToyViewModel();
            if (dtvm != null)
            {
                // Origin is clamped first so the size checks below use the corrected Top and Left.
                if (Top < dtvm.WorkingSpace.Top)
                {
                    Top = dtvm.WorkingSpace.Top;
                }

                if (Left < dtvm.WorkingSpace.Left)
                {
                    Left = dtvm.WorkingSpace.Left;
                }

                // Example: working-space Left 20, PageWidth 500, Left 100, Width 450 gives 530 >
                // 500. Width becomes 500 - 100 + 20 = 420, so the right edge lands at 520, which
                // is 20 + 500.
                if (Width + Left - dtvm.WorkingSpace.Left > dtvm.PageWidth)
                {
                    Width = dtvm.PageWidth - Left + dtvm.WorkingSpace.Left;
                }

                if (Height + Top - dtvm.WorkingSpace.Top > dtvm.PageHeight)
                {
                    Height = dtvm.PageHeight - Top + dtvm.WorkingSpace.Top;
                }
            }

            base.OnPositionChanged(sweep);
        }
        
        /// <summary>
        /// Content regions do not take part in copying; callers receive null.
        /// </summary>
        public override DrawingItemCopyContainer MakeCopy()
        {
            return null;
        }

        /// <summary>
        /// Has no effect when the region has no drawing view model.
        /// </summary>
        public void ResetPosition()
        {
            DrawingToyViewModel dtvm = GetDrawingToyViewModel();
            if (dtvm != null)
            {
                Top = dtvm.WorkingSpace.Top;
                Left = dtvm.WorkingSpace.Left;
                Width = dtvm.PageWidth;
                Height = dtvm.PageHeight;
            }
        }
    }
}
