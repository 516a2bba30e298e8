/*
 * Keeps the editable model state of a rectangular box primitive and pairs it with the data-layer
 * Box named in the TypeMapping attribute. The item constructor copies Width, Length and Height in
 * from a data Box. Convert writes the same three values back and then runs the base conversion.
 * The setters pass a positivity check to SetAndNotifyFeatureDependees, while OnPropertyChanged
 * writes the backing fields directly and notifies the DependencyManager. GetRelativeOutlinePoints
 * turns the three dimensions into the eight corners of a box centred on the local origin.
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
    [TypeMapping(typeof(FennoVan.Core.Data.Primitives.Box))]
    [AllowNonUniqueName]
    public class Box : Primitive, IPointModel
    {
        /// <summary>
        /// Each dimension starts at 200 for a box built without a data item, and keeps that value
        /// when the item passed in is not a data Box.
        /// </summary>
        private double _width = 200.0f;
        private double _length = 200.0f;
        private double _height = 200.0f;

        internal Box( IModelManager modelManager )
            : base( modelManager )
        {
        }

        internal Box( IModelManager modelManager, IConverter converter, Object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            if ( item is FennoVan.Core.Data.Primitives.Box )
            {
                FennoVan.Core.Data.Primitives.Box box = item as FennoVan.Core.Data.Primitives.Box;
                _width = box.Width;
                _length = box.Length;
                _height = box.Height;
            }
        }

        public override string DefaultName
        {
            get
            {
                return "Box";
            }
        }

        public override GeometryType GeometryType
        {
            get
            {
                return GeometryType.Box;
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Passes the check value > 0 together with the property name, so 0 and negative
                // sizes fail that check; Length and Height follow the same pattern.
                SetAndNotifyFeatureDependees( ref _width, value, value > 0f, "Width" );
            }
        }

        public double Length
        {
            get
            {
                return _length;
            }
            set
            {
                SetAndNotifyFeatureDependees( ref _length, value, value > 0f, "Length" );
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                SetAndNotifyFeatureDependees( ref _height, value, value > 0f, "Height" );
            }
        }
      
        public override List<Point> GetRelativeOutlinePoints()
        {
            // Length spans local x, Width local y and Height local z, and each is halved so the
            // box is centred on the origin. For Length 200, Width 100 and Height 50 the offsets
            // are 100, 50 and 25.
            double xOff = Length / 2.0f;
            double yOff = Width / 2.0f;
            double zOff = Height / 2.0f;
            // The first four corners lie on the top face (z = +zOff) and are listed in order
            // around the rectangle; corner i + 4 has the same x and y on the bottom face.
            return new List<Point>
            {
                new Point( xOff, yOff, zOff ),
                new Point( xOff, -yOff, zOff ),
                new Point( -xOff, -yOff, zOff ),
                new Point( -xOff, yOff, zOff ),
                new Point( xOff, yOff, -zOff ),
                new Point( xOff, -yOff, -zOff ),
                new Point( -xOff, -yOff, -zOff ),
                new Point( -xOff, yOff, -zOff )
            };
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        /// <summary>
        /// Copies the dimensions only when item is a data Box, then passes item to the base
        /// conversion in every case.
        /// </summary>
        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.Box )
            {
                var box = item as FennoVan.Core.Data.Primitives.Box;
                box.Width = Width;
                box.Length = Length;
                box.Height = Height;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// Sets the backing field straight from newValue, skipping the setters' positivity check.
        /// newValue must be a boxed double, or the cast throws. Every property name, matched or
        /// not, then reaches the base handler.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( Width ):
                    _width = (double)newValue;
                    DependencyManager.NotifyDependeesOnChange();
                    break;

                case nameof( Length ):
                    _length = (double)newValue;
                    DependencyManager.NotifyDependeesOnChange();
                    break;

                case nameof( Height ):
                    _height = ( double )newValue;
                    DependencyManager.NotifyDependeesOnChange();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
