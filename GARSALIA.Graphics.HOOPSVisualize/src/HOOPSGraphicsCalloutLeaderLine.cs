using System;
using System.Linq;

using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Graphics;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics.HOOPSVisualize
{
	/// <summary>
	/// Similar to HOOPSGraphicsWireFrame in functionality, however this type of line can only
	/// be used as a connection between an object and callout block in 3d space and has a fixed
	/// and consistent screen-space thickness (in pixels)
	/// </summary>
	class HOOPSGraphicsCalloutLeaderLine : HOOPSGraphicsWireGeometry, IGraphicsCalloutLeaderLine
	{
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsCalloutLeaderLine");

		/// <summary>
		/// Specifies the screen-space attach point for the leader line
		/// </summary>
		public WindowPos WindowAttachPoint { get; set; }

        /// <summary>
		/// Specifies that the leader line should be hidden while obj is offscreen
		/// </summary>
        public bool OutOfBoundsHideOverride { get; set; }

        private const double _calloutLeaderLineThicknessInPixels = 1.0;

		public HOOPSGraphicsCalloutLeaderLine(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
		{
			this.WindowAttachPoint = new WindowPos();
		}

		public override string GetSegmentGroupTags()
		{
			// The pixel thickness is part of the segment tag, so leader lines only share segments
			// with others of the same fixed weight.
			return base.GetSegmentGroupTags() + string.Format(",CalloutLeaderLineThicknessInPixels={0}", _calloutLeaderLineThicknessInPixels);
		}

		/// <summary>
		/// Weights are set in pixels on both edges and lines so on-screen thickness stays the same
		/// at any zoom.
		/// </summary>
		public override void InitNewSegment(HPS.SegmentKey seg)
		{
			base.InitNewSegment(seg);

			// fixed pixel weight for edges and lines
			var edgeControl = seg.GetEdgeAttributeControl();
            edgeControl.SetWeight(Convert.ToSingle(_calloutLeaderLineThicknessInPixels), HPS.Edge.SizeUnits.Pixels);

            var lineControl = seg.GetLineAttributeControl();
            lineControl.SetWeight(Convert.ToSingle(_calloutLeaderLineThicknessInPixels), HPS.Line.SizeUnits.Pixels);
        }

		protected override void PushToScene() 
		{ 
            // get the base key path of the entity object
            _graphicsProvider.GetBaseKeyPath();

            // convert to HPS point from GARSALIA (double) coordinate
            HPS.Point hpsEntityAnchorPoint = this.Frame.GetTranslation().GetHPSPoint();
            
            // check if we have a valid (created) key
            ValidateGeomKey();

            // Leader lines are edited in place because the point count is always two.
            HPS.LineKey key = this.GeomKey as HPS.LineKey; 

            // the world-space point the leader line starts at
            var screenspaceEntityAnchorPoint = hpsEntityAnchorPoint;

            // get the screen-space point the callout is to be anchored to (on the screen)
            HPS.Point hpsCalloutAnchorPoint = this.WindowAttachPoint.GetHPSPoint();
            // The window point is pinned to z = 0 in camera space.
            hpsCalloutAnchorPoint.z = 0;

            // create the geometry coordinate pair
            HPS.Point[] points = new HPS.Point[] { screenspaceEntityAnchorPoint, hpsCalloutAnchorPoint };

            // define the coordinate space of each point for the leader line
            HPS.Line.CoordinateSpace[] coordinateSpaces = new HPS.Line.CoordinateSpace[]
            {
                        HPS.Line.CoordinateSpace.World,
                        HPS.Line.CoordinateSpace.Camera
            };

            if (key == null)
            {
                // create segment on graphics provider
                HPS.SegmentKey seg;
                this._graphicsProvider.SegMgr.GetSegment(this, out seg);

                // build the line kit
                HPS.LineKit newKit = new HPS.LineKit();
                newKit.SetPoints(points);
                newKit.SetPointCoordinateSpace(coordinateSpaces);

                // create the line key
                key = seg.InsertLine(newKit);

                // make the current key live!
                GeomKey = key;

                // check if handle exists, add to live keys
                if (ValidateGeomKey())
				{
                    AddLiveKey(key);
				}
            }
            else
            {
                // update existing key
                HPS.LineKit kit;
                key.Show(out kit);

                // assign points to kit
                kit.SetPoints(points);
                kit.SetPointCoordinateSpace(coordinateSpaces);

                // write back to key
                key.Set(kit);
                ValidateGeomKey(); 
            }
        }
	}
}
