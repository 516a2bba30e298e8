/*
 * Represents a coordinate frame as a physical toy, with no GeometryBase behind it. Its origin is
 * the frame's translation and its direction is the frame's z axis, so point, ray and
 * reducible-point queries all come from the stored NTransform. Projection ignores the measured
 * point and returns the origin with a null normal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class FrameToy : PhysicalToy, IDirection, IPointReducible, IRay, IProjectionTarget
	{
		private NTransform frame;



		public override string DescriptiveName => Strings.Frame;

        public NTransform Frame
        {
            // Callers get a copy, so changing the returned transform does not move the toy;
            // GetFrameRef returns the stored instance itself.
            get { return frame.MakeCopy(); }
            private set { frame = value; }
        }

        public NTransform GetFrameRef()
        {
            return frame;
        }

        public void SetFrame(NTransform inFrame)
        {
            Frame = inFrame.MakeCopy();
        }

        public FrameToy()
        {
            Frame = new NTransform();

        }

        public FrameToy(FrameToy source)
        {
            Set(source);
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
            FrameToy entSource = source as FrameToy;
            if (entSource != null)
            {
                // Writes the field directly with a copy of the source's frame, so the source and
                // this toy do not hold the same transform object.
                this.frame = entSource.frame.MakeCopy();
            }
        }

        public override NUnitVector GetDirection()
        {
            return frame.GetZAxis();
        }

        public override NVector GetNVector()
        {
            return frame.GetTranslation();
        }

        public override Ray GetRay()
        {
            return new Ray(GetNVector(), GetDirection(), null);
        }

        public override NTransform Transform
        {
            // Overrides the geometry-based Transform of the base, routing reads through the
            // copying Frame getter and writes through SetFrame.
            get { return Frame; }
            set { SetFrame(value); }
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            var result = new PointAndNormal();
            // A frame projects every measured point to its origin; measuredPt is not read and no
            // normal is supplied.
            result.point = Frame.GetTranslation();
            result.normal = null;
            return result;
        }

        public override IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            return this.ProjectPointsUsingSingle(measuredPts, cancelToken);
        }

        public override NVector GetReduciblePoint()
        {
            return frame.GetTranslation();
        }
    }
}
