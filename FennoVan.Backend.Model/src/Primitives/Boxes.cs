/*
 * Models a set of boxes as one primitive: a list of centre points, an optional parallel list of
 * per-box extents, and a single BoxSize. Values arrive from a data-layer Boxes item in the
 * constructor. Convert sends them back before the base conversion runs. BoxSize has no public
 * setter, so after construction only OnPropertyChanged changes it. Unlike Box, this primitive
 * offers no outline points.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using Point = LanreFen.FennoVan.Core.Math.Point;
using Quaternion = LanreFen.FennoVan.Core.Math.Quaternion;

namespace FennoVan.Backend.Model.Primitives
{
    [TypeMapping(typeof(FennoVan.Core.Data.Primitives.Boxes))]
    [AllowNonUniqueName]
    public class Boxes : Primitive
    {
        private double _boxSize = 0;
        private List<Point> _boxCenters = new List<Point>();
        private List<Vector> _extends = new List<Vector>();

        internal Boxes( IModelManager modelManager )
            : base( modelManager )
        {
            VisibilityStyle = VisibilityStyle.Shaded | VisibilityStyle.Wireframe;
        }

        internal Boxes( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            // For any other item type the lists stay empty and BoxSize stays 0.
            if ( item is FennoVan.Core.Data.Primitives.Boxes )
            {
                FennoVan.Core.Data.Primitives.Boxes boxes = item as FennoVan.Core.Data.Primitives.Boxes;
                _boxSize = boxes.BoxSize;
                _boxCenters = boxes.BoxCenters;
                _extends = boxes.Extends;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Boxes";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Box;
            }
        }

        public double BoxSize
        {
            get { return _boxSize; }
        }

        /// <summary>
        /// True only when Extends is non-null and holds exactly one entry per centre; when
        /// BoxCenters is null, comparing with its null count gives false. For 3 centres and 3
        /// extents it is true, and for 3 centres and 2 extents it is false.
        /// </summary>
        public bool HasIndividualSizes => Extends != null && Extends.Count == BoxCenters?.Count;

        public List<Point> BoxCenters
        {
            get { return _boxCenters; }
            // Unlike the dimension setters on the other primitives, the list setters pass no check
            // to SetAndNotifyFeatureDependees.
            set { SetAndNotifyFeatureDependees(ref _boxCenters, value); }
        }

        public List<Vector> Extends
        {
            get { return _extends; }
            set { SetAndNotifyFeatureDependees(ref _extends, value); }
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            // Throws for every Boxes instance, so code that gathers outline points from primitives
            // has to skip Boxes or catch the exception.
            throw new NotSupportedException();
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Boxes )
            {
                FennoVan.Core.Data.Primitives.Boxes boxes = item as FennoVan.Core.Data.Primitives.Boxes;
                boxes.BoxSize = BoxSize;
                boxes.BoxCenters = BoxCenters;
                boxes.Extends = Extends;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// Writes each backing field directly, bypassing the setters, and then notifies feature
        /// dependees. newValue must be a boxed double for BoxSize, a List of Point for BoxCenters,
        /// and a List of Vector for Extends, or the cast throws.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( BoxSize ):
                    _boxSize = (double)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( BoxCenters ):
                    _boxCenters = (List<Point>)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( Extends ):
                    _extends = (List<Vector>)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
