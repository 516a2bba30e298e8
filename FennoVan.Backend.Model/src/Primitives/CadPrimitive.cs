/*
 * Holds a primitive identified by CadID and BrepID strings, together with two flags, a scale
 * vector and a mirror transform, and maps all six to and from the data-layer CadPrimitive. Both
 * the item constructor and OnPropertyChanged set IgnoreForCollisions from IsDrawing, so the two
 * stay paired. Scale and MirrorPlane setters use Set rather than the feature-notifying setter.
 * OnPropertyChanged notifies feature dependees for each of the six properties. Both constructors
 * can set the primitive type to Unspecified, and outline points are not offered.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Math;
using Point = LanreFen.FennoVan.Core.Math.Point;

namespace FennoVan.Backend.Model.Primitives
{
    [TypeMapping( typeof( FennoVan.Core.Data.Primitives.CadPrimitive ) )]
    [AllowNonUniqueName]
    public class CadPrimitive : Primitive
    {
        /// <summary>
        /// Filled by the item constructor, the setters or OnPropertyChanged; the plain constructor
        /// leaves them at their type defaults.
        /// </summary>
        private Vector _scale;
        private Transform _mirrorPlane;

        internal CadPrimitive( IModelManager modelManager )
            : base( modelManager )
        {
            Type = PrimitiveType.Unspecified;
        }

        internal CadPrimitive( IModelManager modelManager, IConverter converter, object item, bool keepDataId )
            : base( modelManager, converter, item, keepDataId )
        {
            // When item is not a data CadPrimitive the constructor returns before any assignment,
            // including the Type assignment at its end, so Type keeps whatever the base
            // constructor left.
            FennoVan.Core.Data.Primitives.CadPrimitive cadPrimitive = item as FennoVan.Core.Data.Primitives.CadPrimitive;
            if ( cadPrimitive == null )
            {
                return;
            }
            CadID = cadPrimitive.CadID;
            BrepID = cadPrimitive.BrepID;
            IsSystemCad = cadPrimitive.IsSystemCad;
            IsDrawing = cadPrimitive.IsDrawing;
            // Reads IsDrawing, so it must come after IsDrawing is copied above.
            IgnoreForCollisions = IsDrawing;
            _scale = cadPrimitive.Scale;
            _mirrorPlane = cadPrimitive.MirrorPlane;

            Type = PrimitiveType.Unspecified;
        }

        public override string DefaultName
        {
            get
            {
                return "CAD";
            }
        }

        public string CadID { get; set; }

        public string BrepID { get; set; }

        public bool IsSystemCad { get; set; }

        public bool IsDrawing { get; set; }

        public Vector Scale
        {
            get { return _scale; }
            // Uses Set, not SetAndNotifyFeatureDependees; only the Scale branch of
            // OnPropertyChanged calls NotifyFeatureDependees.
            set { Set( ref _scale, value ); }
        }

        // Get
        public Transform MirrorPlane
        {
            get { return _mirrorPlane; }
            // Set
            set { Set( ref _mirrorPlane, value ); }
        }

        public override List<Point> GetRelativeOutlinePoints()
        {
            throw new NotSupportedException();
        }

        public override TResult Accept<TResult>( IPrimitiveVisitor<TResult> primitiveVisitor )
        {
            return primitiveVisitor.Visit( this );
        }

        /// <summary>
        /// Copies all six values onto a data CadPrimitive, then runs the base conversion for every
        /// item type.
        /// </summary>
        internal override void Convert( ModelToDataConverter converter, Core.Data.Item item )
        {
            if ( item is FennoVan.Core.Data.Primitives.CadPrimitive )
            {
                FennoVan.Core.Data.Primitives.CadPrimitive cadPrimitive = item as FennoVan.Core.Data.Primitives.CadPrimitive;
                cadPrimitive.CadID = CadID;
                cadPrimitive.BrepID = BrepID;
                cadPrimitive.IsSystemCad = IsSystemCad;
                cadPrimitive.IsDrawing = IsDrawing;
                cadPrimitive.Scale = Scale;
                cadPrimitive.MirrorPlane = MirrorPlane;
            }

            base.Convert( converter, item );
        }

        /// <summary>
        /// The string and bool cases go through the auto-property setters, while Scale and
        /// MirrorPlane write their fields directly and skip Set. newValue must match each
        /// property's type or the cast throws. In the bool cases a null newValue also throws.
        /// </summary>
        public override void OnPropertyChanged( string propertyName, object oldValue, object newValue )
        {
            switch ( propertyName )
            {
                case nameof( CadID ):
                    CadID = (string)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( BrepID ):
                    BrepID = (string)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( IsSystemCad ):
                    IsSystemCad = (bool)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( IsDrawing ):
                    IsDrawing = (bool)newValue;
                    IgnoreForCollisions = IsDrawing;
                    NotifyFeatureDependees();
                    break;

                case nameof( Scale ):
                    _scale = (Vector)newValue;
                    NotifyFeatureDependees();
                    break;

                case nameof( MirrorPlane ):
                    _mirrorPlane = (Transform)newValue;
                    NotifyFeatureDependees();
                    break;
            }

            base.OnPropertyChanged( propertyName, oldValue, newValue );
        }
    }
}
