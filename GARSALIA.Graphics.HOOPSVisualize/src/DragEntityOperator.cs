/*
 * Lets the user drag a draggable scene entity with the mouse and reports each drag step to the
 * graphics container. A triggered mouse-down picks under the cursor with draggable-only selection
 * and stores the hit entity and the press point. DragOperatorBase then routes moves into DoDrag
 * while that entity is set. DoDrag turns the press point and the current point into world points
 * at the entity's depth and sends them to OnGraphicsEntityDrag with a selection ray. Mouse-up
 * clears the entity.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class DragEntityOperator : DragOperatorBase
    {
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("DragEntityOperator");
        // Holds the point where dragging starts.
        private HPS.Point _dragStartPoint;

        /// <summary>
        /// True from a pick that found an entity until the next mouse-up.
        /// </summary>
        public bool IsDraggingEntity => EntityBeingDragged != null;

        public IGraphicsEntity EntityBeingDragged { get; private set; }

        public DragEntityOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            ModifierKeys modifierTrigger
            )
            : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
        }

        public DragEntityOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public DragEntityOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            System.Windows.Input.Key keyTrigger
            )
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }

        public override bool OnMouseDown(MouseState in_state)
        {
            if (!Enabled)
            {
                return false;
            }
            // Cleared first so a press that is not triggered, or that hits nothing, keeps no
            // entity from an earlier drag.
            EntityBeingDragged = null;
            // The base call sets _wasTriggered from the configured triggers, and the pick below
            // runs only when they matched.
            var returnValue = base.OnMouseDown(in_state);
            if (_wasTriggered)
            {
                var loc = in_state.GetLocation();
                SelectedEntityInfo info;
                SelectionModeFeatures selectionMode = new SelectionModeFeatures
                {
                    Enabled = true,
                    PointSelection = false,
                    CloudSelectionReturnIndividualPoints = false,
                    GeomExtract = false,
                    GeomExtractSlotSearch = false,
                    OnFaceSelectionExtractClosestEdgePoint = false,
                    SelectedPointAndNormalOnCADModelUseExactGeometry = false,
                    OnlySelectDraggableEntities = true,
                    MeshGetClosestVertex = false,
                    IgnoreCADEdges = false
                };

                Core.Ray selectionRay;
                DoPointSelection(loc, out info, selectionMode, out selectionRay);

                // A miss also passes, because a null entity makes the left side null.
                // EntityBeingDragged is then null and OnMouseMove ignores the drag. Only an entity
                // whose Draggable is false clears _wasTriggered.
                if (info.Entity?.Draggable != false)
                {
                    EntityBeingDragged = info.Entity;

                    // Set where the dragging started for calculations.
                    _dragStartPoint = new HPS.Point((HPS.Point)loc);
                }
                else
                {
                    _wasTriggered = false;
                }
            }
            return returnValue;
        }

        public override bool OnMouseMove(MouseState in_state)
        {
            if (!Enabled)
            {
                return false;
            }
            // So DoDrag is reached only while an entity is set.
            if (EntityBeingDragged == null)
            {
                return false;
            }
            return base.OnMouseMove(in_state);
        }

        public override bool OnMouseUp(MouseState in_state)
        {
            // IsActive is cleared before the base call, so the base skips OnDeActivate for this
            // release.
            EntityBeingDragged = null;
            IsActive = false;
            return base.OnMouseUp(in_state);
        }

        protected override bool DoDrag(KeyPath keyPath, HPS.Point startPoint, HPS.Point endPoint)
        {
            // Measured from the press point, not the previous move, so no drag is sent while
            // CheckMoveTol reports true.
            if (CheckMoveTol(new WindowPoint(_dragStartPoint), new WindowPoint(endPoint)))
            {
                return false;
            }

            // The entity origin goes to window space only so its window depth z can be read.
            keyPath.ConvertCoordinate(Coordinate.Space.World, EntityBeingDragged.Frame.GetTranslation().GetHPSPoint(), Coordinate.Space.Window, out HPS.Point entityPosition);

            // Both window points are lifted to the entity's depth before going back to world
            // space. The start is always the press point, so each notification carries the whole
            // drag so far rather than a per-move step.
            keyPath.ConvertCoordinate(Coordinate.Space.Window, new HPS.Point(_dragStartPoint.x, _dragStartPoint.y, entityPosition.z), Coordinate.Space.World, out HPS.Point pointStart);
            keyPath.ConvertCoordinate(Coordinate.Space.Window, new HPS.Point(endPoint.x, endPoint.y, entityPosition.z), Coordinate.Space.World, out HPS.Point pointEnd);

            NVector intentStartPoint = pointStart.GetNVector();
            NVector intentEndPoint = pointEnd.GetNVector();

            // Ray through the current cursor point, passed along with the two world points.
            Core.Ray selectionRay = ComputeSelectionRay(new WindowPoint(endPoint));

            // notify the container about the drag
            _graphicsProvider.GetContainer().OnGraphicsEntityDrag(
                EntityBeingDragged,
                intentStartPoint,
                intentEndPoint,
                selectionRay);
            return false;
        }
    }
}
