/*
 * Models a cone primitive on top of Line, which keeps the axis and length, while this class adds a
 * top radius, a bottom radius and an inside angle. The converting constructor copies all three
 * values from a matching data Cone after the base constructor runs. Convert writes them back
 * before base.Convert handles the Line fields. The property setters check ranges and notify
 * dependees. OnPropertyChanged assigns the matching field without those checks, notifies, and
 * passes every name on to the base.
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

namespace FennoVan.Backend.Model.Primitives
{
    /// <summary>
    /// Cone built on Line, so its axis and length come from the base. It uses the cylinder geometry
    /// type.
    /// </summary>
    [TypeMapping( typeof( FennoVan.Core.Data.Primitives.Cone ) )]
    [AllowNonUniqueName]
    public class Cone : Line
    {
        /// <summary>
        /// The defaults are top radius 0 and bottom radius 100, which give a pointed cone.
        /// </summary>
        private double _topRadius = 0.0;
        private double _bottomRadius = 100.0;
        /// <summary>
        /// Starts at 0, the lower end of the range the AngleInside setter accepts.
        /// </summary>
        private double _angleInside = 0.0;

        internal Cone( IModelManager modelManager )
            : base( modelManager )
        {
            // Only the Wireframe flag is set, unlike Circle, which also sets Shaded.
            VisibilityStyle = VisibilityStyle.Wireframe;
        }

        /// <summary>
        /// The three values go straight into the fields, so neither the setter range checks nor the
        /// notifications apply on this path; any other item type keeps the defaults.
        /// </summary>
        internal Cone( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            if ( item is FennoVan.Core.Data.Primitives.Cone )
            {
                FennoVan.Core.Data.Primitives.Cone cone = item as FennoVan.Core.Data.Primitives.Cone;
                _topRadius = cone.TopRadius;
                _bottomRadius = cone.BottomRadius;
                _angleInside = cone.AngleInside;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Cone";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Cylinder;
            }
        }

        /// <summary>
        /// For example, -0.5 fails the check, while 0 and 12.5 pass; a failing value is not stored.
        /// </summary>
        public double TopRadius
        {
            get
            {
                return _topRadius;
            }
            set
            {
                // A top radius of zero is allowed, so the cone can end in a point.
                SetAndNotifyFeatureDependees( ref _topRadius, value, value >= 0.0f, "TopRadius" );
            }
        }

        public double BottomRadius
        {
            get
            {
                return _bottomRadius;
            }
            set
            {
                // A bottom radius of zero is also accepted.
                SetAndNotifyFeatureDependees( ref _bottomRadius, value, value >= 0.0f, "BottomRadius" );
            }
        }

        /// <summary>
        /// For example, π/2 passes, while 3.2 fails because it exceeds π ≈ 3.14159.
        /// </summary>
        public double AngleInside
        {
            get
            {
                return _angleInside;
            }
            set
            {
                // The angle must lie from 0 to π, with both ends included.
                SetAndNotifyFeatureDependees( ref _angleInside, value, value >= 0.0 && value <= BfMath.Pi, "AngleInside" );
            }
        }

        /// <summary>
        /// Every call throws, so callers must not rely on a cone outline.
        /// </summary>
        public override List<LanreFen.FennoVan.Core.Math.Point> GetRelativeOutlinePoints()
        {
            // There is no sampled outline for cones.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Calls the visitor's Cone overload rather than the one inherited through Line.
        /// </summary>
        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        /// <summary>
        /// The cone fields are set only on a data Cone, and base.Convert then writes the Line data
        /// for every item.
        /// </summary>
        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Cone )
            {
                FennoVan.Core.Data.Primitives.Cone cone = item as FennoVan.Core.Data.Primitives.Cone;
                cone.TopRadius = TopRadius;
                cone.BottomRadius = BottomRadius;
                cone.AngleInside = AngleInside;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// Each of the three names casts newValue to double, which throws if the boxed value is not
        /// a double; other names only reach the base.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( TopRadius ):
                    _topRadius = (double)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( BottomRadius ):
                    _bottomRadius = (double)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( AngleInside ):
                    _angleInside = (double)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
