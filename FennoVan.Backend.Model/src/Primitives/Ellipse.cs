/*
 * Models a flat ellipse in its local x–y plane, stored as full major and minor axis lengths and
 * mapped to and from the data-layer Ellipse. The item constructor and Convert move both lengths
 * across, and Convert leaves the rest to the base conversion. The focus positions and a 50-point
 * outline are derived on demand from the two lengths. OnPropertyChanged writes the fields directly
 * before notifying feature dependees.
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
    [TypeMapping( typeof( FennoVan.Core.Data.Primitives.Ellipse ) )]
    [AllowNonUniqueName]
    public class Ellipse : Primitive, IPlanarModel, IAxisModel, IPointModel
    {
        /// <summary>
        /// These are full lengths along local x and y, not semi-axes; the derived members halve
        /// them. The defaults 40 and 20 apply unless the item is a data Ellipse.
        /// </summary>
        private double _majorLength = 40.0;
        private double _minorLength = 20.0;

        internal Ellipse( IModelManager modelManager )
            : base( modelManager )
        {
            VisibilityStyle = VisibilityStyle.Shaded | VisibilityStyle.Wireframe;
        }

        internal Ellipse( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            FennoVan.Core.Data.Primitives.Ellipse ellipse = item as FennoVan.Core.Data.Primitives.Ellipse;
            if ( ellipse == null )
            {
                return;
            }
            _majorLength = ellipse.MajorLength;
            _minorLength = ellipse.MinorLength;
        }

        public override string DefaultName
        {
            get
            {
                return "Ellipse";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Ellipse;
            }
        }

        public override bool Is2DFeature => true;

        public double MajorLength
        {
            get
            {
                return _majorLength;
            }
            set
            {
                SetAndNotifyFeatureDependees( ref _majorLength, value, value > 0.0f, "MajorLength" );
            }
        }

        public double MinorLength
        {
            get
            {
                return _minorLength;
            }
            set
            {
                SetAndNotifyFeatureDependees( ref _minorLength, value, value > 0.0f, "MinorLength" );
            }
        }

        public Point AbsoluteCenter1
        {
            get
            {
                // Places a focus at distance sqrt(a² − b²) along the absolute x axis, where a and
                // b are the semi-axes; for the defaults 40 and 20 that is sqrt(400 − 100) ≈ 17.32.
                // The argument under the root is non-negative only while MajorLength is at least
                // MinorLength, and the setters do not enforce that.
                return AbsoluteOrigin + AbsoluteTransform.Ex * BfMath.Sqrt( MajorLength * MajorLength / 4.0f - MinorLength * MinorLength / 4.0f );
            }
        }

        public Point AbsoluteCenter2
        {
            get
            {
                // The second focus mirrors the first through the absolute origin.
                return AbsoluteOrigin - AbsoluteTransform.Ex * BfMath.Sqrt( MajorLength * MajorLength / 4.0f - MinorLength * MinorLength / 4.0f );
            }
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            List<Point> points = new List<Point>();
            // Samples 50 angles t = i/50·2π, stepping 7.2° from 0 to 352.8°, so the start point is
            // not repeated. i = 0 gives (MajorLength/2, 0, 0), which is (20, 0, 0) for the
            // defaults.
            for ( int i = 0; i < 50; i++ )
            {
                double t = ( i / 50.0 ) * 2 * BfMath.Pi;

                points.Add( new Point( MajorLength / 2.0 * BfMath.Cos( t ), MinorLength / 2.0 * BfMath.Sin( t ), 0.0f ) );
            }

            return points;
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if (item is FennoVan.Core.Data.Primitives.Ellipse ellipse)
            {
                ellipse.MajorLength = MajorLength;
                ellipse.MinorLength = MinorLength;
            }

            base.Convert( converter, item );
        }

        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( MajorLength ):
                    _majorLength = (double)newValue;
                    NotifyFeatureDependees();
                    break;
                case nameof( MinorLength ):
                    _minorLength = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
