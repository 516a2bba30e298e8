/*
 * Turns events from the graphics side into requests that, when processed, call one callback on the
 * pane container with values stored in their properties, which are set after construction. The
 * abstract SelectionEventRequest holds the container and converts graphics selection info into
 * SelectedObInfo types, so selection, mouse-over and mouse-select requests deliver client objects
 * and indices rather than graphics entities. CAD sub-entities are wrapped once and cached in a
 * static dictionary, and each new wrapper is registered with the pane as a tracked object. Each
 * ToString starts with the type name and most add their fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Geometry;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
	internal class CalloutLeaderLineVisibilityToggleEventRequest : SelectionEventRequest
	{
		public Object CalloutUserDataObj { get; set; } = null;
		public bool Visible { get; set; } = false;

		public CalloutLeaderLineVisibilityToggleEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString()
		{
			// Shows the user data object's type name, or "null" when it is missing; Visible is
			// printed under the label Visibility.
			return base.ToString() + String.Format(", CalloutUserDataObj={0}, Visibility={1}", CalloutUserDataObj?.GetType()?.Name ?? "null", Visible);
		}

		public override void ProcessRequest()
		{
			PaneContainer.OnGraphicsCalloutLeaderLineVisibilityToggle(CalloutUserDataObj, Visible);
		}
	}


	internal class EntityDragEventRequest : SelectionEventRequest
	{
		public IGraphicsEntity EntityToDrag { get; set; } = null;
		public NVector StartPosWorld { get; set; } = null;
		public NVector EndPosWorld { get; set; } = null;
		public Ray SelRay { get; set; } = null;

		public EntityDragEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString()
		{
			return base.ToString() + ", " + (EntityToDrag?.GetType()?.Name ?? "null") + ", StartPosWorld=" + (StartPosWorld?.ToString() ?? "null") +
				", EndPosWorld=" + (EndPosWorld?.ToString() ?? "null") + ", SelRay=" + (SelRay?.ToString() ?? "null");
		}

		public override void ProcessRequest()
		{
			// Passes the dragged entity's user data and index rather than the entity; with no
			// entity set the container gets null and -1.
			PaneContainer.OnGraphicsPaneObjectDrag(EntityToDrag?.UserData, EntityToDrag?.UserIndex ?? -1, StartPosWorld, EndPosWorld, SelRay);
		}
	}


	internal abstract class SelectionEventRequest : RequestBase
	{
		#region Public properties

		public IGraphicsPaneContainer PaneContainer { get; private set; } = null;


		#endregion


		#region Constructors and setup/disposal

		public SelectionEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p)
		{
			this.PaneContainer = pc;
		}

		#endregion


		#region Public virtual methods

		public override string ToString()
		{
			return this.GetType().Name;
		}

		#endregion

		#region Private static fields

		/// <summary>
		/// Static, so shared by every request instance; it is a plain Dictionary with no locking,
		/// and nothing in this class removes entries, so each wrapper and its sub-entity key stay
		/// referenced for the life of the process.
		/// </summary>
		private static Dictionary<IGraphicsCADModelEntity, CADModelEntityWrapper> _cachedCADModelEntityWrappers = new Dictionary<IGraphicsCADModelEntity, CADModelEntityWrapper>();

		#endregion
		
		#region Private methods

		/// <summary>
		/// Checks cloud points, then CAD model, then mesh info, any later match replacing the
		/// earlier result, and falls back to a plain SelectedObInfo, so the result is never null. A
		/// null input gives a SelectedObInfo with Ob null, Index -1 and ExtractedGeom null.
		/// </summary>
		protected SelectedObInfo ConvertSelectionInfoFromGraphicsToPanes(SelectedEntityInfo selEntityInfo)
		{
			SelectedObInfo selObInfo = null;

			// Check for cloud points
			var snci = selEntityInfo as SelectedCloudPointsInfo;
			if (snci != null) {
				var scObInfo = new SelectedObCloudPointsInfo();
				selObInfo = scObInfo;
				// The collections are copied, so later changes to the graphics-side lists do not
				// reach the result.
				scObInfo.Points = new List<NPoint>(snci.Points);
				scObInfo.PointIndices = new List<UInt64>(snci.PointIndices);
			}

			// Check for CAD objects, which have additional items in our returned structures
			var csci = selEntityInfo as SelectedCADModelInfo;
			if (csci != null) {
				var cadSelInfo = new SelectedObCADModelInfo();
				selObInfo = cadSelInfo;
				// The point and, when present, the normal are copied into new vectors; a missing
				// normal stays null.
				cadSelInfo.SelectedPointOnModel = new NVector(csci.SelectedPointOnModel);
				cadSelInfo.SelectedNormalOnModel = csci.SelectedNormalOnModel != null ? new NUnitVector(csci.SelectedNormalOnModel) : null;

				// Find the cached CADModelWrapper object for the sub-entity, if it exists
				CADModelEntityWrapper entWrapper;
				// SubEntity must not be null, as Dictionary throws ArgumentNullException for a
				// null key. On first sight a wrapper is made and registered with the pane through
				// a GraphicsEntitySet whose single entity is the sub-entity, so pane lookups by
				// the wrapper find its graphics; on later hits the cached wrapper is reused and
				// only its entity's ExtractResults is refreshed from the model entity.
				if (_cachedCADModelEntityWrappers.TryGetValue(csci.SubEntity, out entWrapper) == false) {
					// Create a new CADModelWrapper object
					entWrapper = new CADModelEntityWrapper();
					entWrapper.Entity = csci.SubEntity.EntityInModel;

					var newEntSet = new GraphicsEntitySet();
					newEntSet.SetEntity(csci.SubEntity);
					this.Pane.SetTrackedEntitiesForObject(entWrapper, newEntSet);

					// Store in cache
					_cachedCADModelEntityWrappers[csci.SubEntity] = entWrapper;
				}
				else {
					// Make sure extract results matches
					entWrapper.Entity.ExtractResults = csci.SubEntity.EntityInModel.ExtractResults;
				}

				// Repeated selections of the same sub-entity return the same wrapper instance, so
				// its Highlighted and Selected flags carry over between events.
				cadSelInfo.SubEntity = entWrapper;
				cadSelInfo.EdgePoint = csci.EdgePoint != null ? new CADEdgePoint(csci.EdgePoint) : null;
			}

			// Check for mesh objects
			var msci = selEntityInfo as SelectedMeshInfo;
			if (msci != null) {
				var meshSelInfo = new SelectedObMeshInfo();
				selObInfo = meshSelInfo;
				meshSelInfo.SelectedVertexIndex = msci.SelectedVertexIndex;
				meshSelInfo.SelectedVertex = msci.SelectedVertex;
			}

			// Generic case (no additional info that needs support transformation)
			if (selObInfo == null) {
				selObInfo = new SelectedObInfo();
			}

			// Fill in other common fields
			selObInfo.Ob = selEntityInfo?.Entity?.UserData;
			selObInfo.Index = selEntityInfo?.Entity?.UserIndex ?? -1;
			selObInfo.ExtractedGeom = selEntityInfo?.Entity?.ExtractedGeom;

			return selObInfo;
		}

		#endregion
	}


	internal class SelectionFilesDroppedEventRequest : SelectionEventRequest
	{
		public IEnumerable<String> Files { get; set; } = null;

		public SelectionFilesDroppedEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString()
		{
			return base.ToString();
		}

		public override void ProcessRequest()
		{
			PaneContainer.OnGraphicsPaneFilesDropped(Files);
		}
	}


	internal class SelectionGeomSelectEventRequest : SelectionEventRequest
	{
		public List<SelectedEntityInfo> SelEntityInfoList { get; set; } = null;
		public GraphicalSelectionMethod SelMethod { get; set; }
		public Ray SelRay { get; set; } = null;

		public SelectionGeomSelectEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString() {
			// Prints "0" when the list is null, the same as for an empty list.
			return base.ToString() + ", " + (SelEntityInfoList?.Count.ToString() ?? "0") + " entities, " + SelMethod.ToString() + ", SelRay=" + (SelRay?.ToString() ?? "null");
		}

		public override void ProcessRequest() {
			// Convert selection info from graphics to entity ids before sending out to clients
			var selObList = new List<SelectedObInfo>();
			// A null list sends the container an empty list; entries are converted in order into a
			// new list, so the container never receives the graphics-side list itself.
			if (SelEntityInfoList != null) {
				foreach (var selEnt in SelEntityInfoList) {
					var selOb = ConvertSelectionInfoFromGraphicsToPanes(selEnt);
					if(selOb != null) {
						selObList.Add(selOb);
					}
				}
			}

			// Send out geom select
			PaneContainer.OnGraphicsPaneObjectsGeomSelect(selObList, SelMethod, SelRay);
		}
	}


	internal class SelectionMouseOverEventRequest : SelectionEventRequest
	{
		public SelectedEntityInfo SelEntityInfo { get; set; } = null;
		public MouseOverEventType MouseOverEventType { get; set; }
		public Ray SelRay { get; set; } = null;

		public SelectionMouseOverEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString() {
			return base.ToString() + ", " + (SelEntityInfo?.GetType().Name ?? "null") + ", " + MouseOverEventType.ToString() + ", " + (SelRay?.ToString() ?? "null sel ray");
		}

		/// <summary>
		/// Even with SelEntityInfo unset, the conversion returns a SelectedObInfo with Ob null and
		/// Index -1, so the container gets an object rather than null.
		/// </summary>
		public override void ProcessRequest() {
			// Convert selection info from graphics to entity ids before sending out to clients
			var selOb = ConvertSelectionInfoFromGraphicsToPanes(SelEntityInfo);

			// Send out mouse over
			PaneContainer.OnGraphicsPaneObjectMouseOver(selOb, MouseOverEventType, SelRay);
		}
	}


	internal class SelectionMouseSelectEventRequest : SelectionEventRequest
	{
		public SelectedEntityInfo SelEntityInfo { get; set; } = null;
		public GraphicalSelectionMethod SelMethod { get; set; }
		public Ray SelRay { get; set; } = null;

		public SelectionMouseSelectEventRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString() {
			return base.ToString() + ", " + (SelEntityInfo?.GetType().Name ?? "null") + ", " + SelMethod.ToString() + ", " + (SelRay?.ToString() ?? "null sel ray");
		}

		/// <summary>
		/// Same conversion as the mouse-over request, so an unset SelEntityInfo reaches the
		/// container as a SelectedObInfo with Ob null and Index -1.
		/// </summary>
		public override void ProcessRequest() {
			// Convert selection info from graphics to entity ids before sending out to clients
			var selOb = ConvertSelectionInfoFromGraphicsToPanes(SelEntityInfo);

			// Send out click select
			PaneContainer.OnGraphicsPaneObjectMouseSelect(selOb, SelMethod, SelRay);
		}
	}


	internal class SelectionPolySelectPointAddedRequest : SelectionEventRequest
	{
		public WindowPos PtLoc { get; set; }

		public SelectionPolySelectPointAddedRequest(GraphicsPane p, IGraphicsPaneContainer pc)
			: base(p, pc)
		{
		}

		public override string ToString() {
			return base.ToString() + ", " + PtLoc.x.ToString() + "," + PtLoc.y.ToString();
		}

		public override void ProcessRequest() {
			// Send out info
			PaneContainer.OnGraphicsPanePolySelectPointAdded(PtLoc);
		}
	}
}
