/*
 * Plain holders for what a selection reports to clients: the selected object, an index that starts
 * at -1 and extracted geometry, with subclasses adding cloud points and their indices, a CAD model
 * point, normal, sub-entity and edge point, or a mesh vertex and its index. The wrapper pairs a
 * CAD model entity with highlight and selection flags.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Graphics;
using GARSALIA.Geometry;

namespace GARSALIA.GraphicsPanes
{
	public class SelectedObInfo
	{
		public Object Ob;
		public Int32 Index;
		public GeometryBase ExtractedGeom { get; set; } = null;

		public SelectedObInfo()
		{
			Index = -1; // Set an invalid index
		}
	}


	public class SelectedObCloudPointsInfo : SelectedObInfo
	{
		public IList<NPoint> Points;
		public IList<UInt64> PointIndices;

		public SelectedObCloudPointsInfo()
		{
			// Both lists start empty rather than null; the selection conversion replaces them with
			// copies.
			Points = new List<NPoint>();
			PointIndices = new List<UInt64>();
		}
	}


	public class SelectedObCADModelInfo : SelectedObInfo
	{
		public NVector SelectedPointOnModel { get; set; } = null;
		public NUnitVector SelectedNormalOnModel { get; set; } = null;
		public CADModelEntityWrapper SubEntity { get; set; } = null;
		public CADEdgePoint EdgePoint { get; set; } = null;

		public SelectedObCADModelInfo()
		{
		}
	}


	public class SelectedObMeshInfo : SelectedObInfo
	{
		public UInt64 SelectedVertexIndex { get; set; } = 0;
		public NPoint SelectedVertex { get; set; }

		public SelectedObMeshInfo()
		{
		}
	}


	public class CADModelEntityWrapper
	{
		public Boolean Highlighted = false;
		public Boolean Selected = false;
		public CADModelEntity Entity;
		
		public CADModelEntityWrapper()
		{
		}
	}
}
