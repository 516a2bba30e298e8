/*
 * Models a mesh primitive as two lists: points, and face indices into those points. Both lists
 * come from the core data record when one is passed to the constructor, and Convert writes the
 * same list instances back to it. A new list set through a property setter, or received through
 * OnPropertyChanged, notifies feature dependees. Outline queries get a copy of the point list.
 */
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using System;
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using Point = LanreFen.FennoVan.Core.Math.Point;

namespace FennoVan.Backend.Model.Primitives
{
    /// <summary>
    /// Triangle-style mesh: a point list plus face indices into that list.
    /// </summary>
    [TypeMapping( typeof( FennoVan.Core.Data.Primitives.Mesh ) )]
    [AllowNonUniqueName]
    public class Mesh : Primitive, LanreFen.FennoVan.Core.Interfaces.IMesh
    {
        /// <summary>
        /// Both lists start empty, so a mesh built with only the model manager has no points or
        /// faces until lists are assigned.
        /// </summary>
        private List<Point> _points = new List<Point>();
        private List<int> _faceIndices = new List<int>();

        internal Mesh( IModelManager modelManager )
            : base( modelManager )
        {
            VisibilityStyle = VisibilityStyle.Wireframe;
        }

        /// <summary>
        /// If item is not a core Mesh, the base still runs and both lists keep their empty
        /// defaults.
        /// </summary>
        internal Mesh( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            if ( item is FennoVan.Core.Data.Primitives.Mesh )
            {
                FennoVan.Core.Data.Primitives.Mesh mesh = item as FennoVan.Core.Data.Primitives.Mesh;
                // The record's lists are shared with the model, not copied.
                _points = mesh.Points;
                _faceIndices = mesh.FaceIndices;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Mesh";
            }
        }

        public List<Point> Points
        {
            get { return _points; }
            // Only assigning a new list notifies dependees. Editing the existing list in place
            // does not.
            set { SetAndNotifyFeatureDependees( ref _points, value ); }
        }

        /// <summary>
        /// The indices point into Points, so replacing one list without the other can leave indices
        /// out of range. As with Points, only assigning a new list notifies dependees.
        /// </summary>
        public List<int> FaceIndices
        {
            get { return _faceIndices; }
            set { SetAndNotifyFeatureDependees( ref _faceIndices, value ); }
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            // This returns a new list, so callers can add or remove items without changing Points.
            return Points.ToList();
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        /// <summary>
        /// The mesh fields are written before base.Convert runs, so the record already holds both
        /// lists when the base handles it.
        /// </summary>
        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Mesh )
            {
                FennoVan.Core.Data.Primitives.Mesh mesh = item as FennoVan.Core.Data.Primitives.Mesh;
                // The same list instances go back to the record.
                mesh.Points = Points;
                mesh.FaceIndices = FaceIndices;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// Unlike Line and Plane, a change received here also notifies feature dependees. newValue
        /// must be the matching list type, or the cast throws.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( Points ):
                    _points = (List<Point>)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( FaceIndices ):
                    _faceIndices = (List<int>)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
