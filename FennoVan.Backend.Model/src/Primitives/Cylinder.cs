/*
 * Extends a line primitive with a radius, so it describes a cylinder along the inherited Length.
 * Radius moves between the model and the data-layer Cylinder in the item constructor and in
 * Convert, which then hands off to the line conversion. Reverse flips the cylinder end for end by
 * composing its transform with a half-turn.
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

namespace FennoVan.Backend.Model.Primitives
{
    [TypeMapping(typeof(FennoVan.Core.Data.Primitives.Cylinder))]
    [AllowNonUniqueName]
    public class Cylinder : Line
    {
        /// <summary>
        /// Radius starts at 100 for a new cylinder and stays at 100 when the item is not a data
        /// Cylinder.
        /// </summary>
        private double _radius = 100.0;

        internal Cylinder( IModelManager modelManager )
            : base( modelManager )
        {
            VisibilityStyle = VisibilityStyle.Wireframe;
        }

        internal Cylinder( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            if ( item is FennoVan.Core.Data.Primitives.Cylinder )
            {
                FennoVan.Core.Data.Primitives.Cylinder cylinder = item as FennoVan.Core.Data.Primitives.Cylinder;
                _radius = cylinder.Radius;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Cylinder";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Cylinder;
            }
        }

        public double Radius
        {
            get
            {
                return _radius;
            }
            set
            {
                // The check is value >= 0, so unlike the box and ellipse dimensions a radius of
                // exactly 0 passes.
                SetAndNotifyFeatureDependees( ref _radius, value, value >= 0.0f, "Radius" );
            }
        }

        public override void Reverse()
        {
            // Euler angles (pi, 0, 0) give a half-turn about local x, which maps local z to -z, so
            // the reversing frame's Ez points back along the old axis.
            Transform reversingTransform = Transform.CreateFromEulerXyz( BfMath.Pi, 0, 0 );
            // Subtracting Ez·Length therefore moves the origin Length along the old +z. With
            // Length 500 the origin goes from (0, 0, 0) to (0, 0, 500), the far end, so the
            // cylinder covers the same span facing the other way.
            reversingTransform.Origin = reversingTransform.Origin - (reversingTransform.Ez * Length);
            Transform = Transform * reversingTransform;
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            throw new NotSupportedException();
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Cylinder )
            {
                FennoVan.Core.Data.Primitives.Cylinder cylinder = item as FennoVan.Core.Data.Primitives.Cylinder;
                cylinder.Radius = Radius;
            }

            base.Convert( converter, item );
        }

        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( Radius ):
                    _radius = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
