/*
 * Models a flat circle primitive with one radius and maps it to and from the data-layer Circle
 * record. Data comes in through the converting constructor, which copies the radius from a
 * matching record. It goes out through Convert, which writes the radius back before the base class
 * converts the shared fields. Setting Radius runs a positivity check and notifies dependees.
 * OnPropertyChanged instead assigns the field directly and then notifies, so that path skips the
 * check.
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
    /// <summary>
    /// Flat circle in the local xy plane, centered on the origin.
    /// </summary>
    [TypeMapping( typeof( FennoVan.Core.Data.Primitives.Circle ) )]
    [AllowNonUniqueName]
    public class Circle : Primitive, IPlanarModel, IAxisModel, IPointModel
    {
        /// <summary>
        /// The default radius is 20.
        /// </summary>
        private double _radius = 20.0f;

        /// <summary>
        /// Builds a new circle that keeps the default radius.
        /// </summary>
        internal Circle( IModelManager modelManager )
            : base( modelManager )
        {
            // Sets both the Shaded and Wireframe flags.
            VisibilityStyle = VisibilityStyle.Shaded | VisibilityStyle.Wireframe;
        }

        /// <summary>
        /// The base constructor runs first; then the radius is copied into the field directly,
        /// bypassing the setter's check and notification.
        /// </summary>
        internal Circle( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            if ( item is FennoVan.Core.Data.Primitives.Circle )
            {
                FennoVan.Core.Data.Primitives.Circle circle = item as FennoVan.Core.Data.Primitives.Circle;
                _radius = circle.Radius;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Circle";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Circle;
            }
        }

        /// <summary>
        /// Flagged as 2D, which matches the outline points all lying at z = 0.
        /// </summary>
        public override bool Is2DFeature => true;

        public double Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                // A zero or negative radius is rejected.
                SetAndNotifyFeatureDependees( ref _radius, value, value > 0f, "Radius" );
            }
        }

        /// <summary>
        /// The circle is sampled as 50 points, one every 7.2 degrees. The closing point is not
        /// repeated.
        /// </summary>
        public override List<Point> GetRelativeOutlinePoints()
        {
            // A new list is built on each call, so callers never share one instance.
            List<Point> points = new List<Point>();
            for ( int i = 0; i < 50; i++ )
            {
                // For example, i = 0 gives (Radius, 0, 0) and i = 25 gives t = π, which is
                // (-Radius, 0, 0).
                double t = (i / 50.0) * 2 * BfMath.Pi;

                points.Add( new Point( Radius * BfMath.Cos( t ), Radius * BfMath.Sin( t ), 0.0f ) );
            }

            return points;
        }

        /// <summary>
        /// Double dispatch: calls the visitor's Circle overload and returns its result.
        /// </summary>
        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        /// <summary>
        /// The radius is written only when the target is a data Circle; base.Convert then runs for
        /// every item.
        /// </summary>
        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Circle )
            {
                FennoVan.Core.Data.Primitives.Circle circle = item as FennoVan.Core.Data.Primitives.Circle;
                circle.Radius = Radius;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// Only "Radius" is handled here, and newValue must be a boxed double or the cast throws;
        /// every name, Radius included, then goes to the base.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof(Radius):
                    _radius = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
