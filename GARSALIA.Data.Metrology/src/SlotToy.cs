/*
 * Wraps a Slot geometry as a physical toy and builds the dimension annotations drawn around it.
 * Proximity rejects targets too far out of the slot's plane and otherwise defers to the base
 * calculation with the radial offset. Dimensions are two pairs of leader lines, each pair with a
 * length label between them. One pair measures the width past the slot's end and the other
 * measures the length past its side, all laid out in the slot frame and mapped to world through
 * Frame.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class SlotToy : PhysicalToy, IDirection, IPointReducible, IPlanar, IProjectionTarget, ILength
    {
        public override string DescriptiveName => Strings.Slot;

        Slot slotGeom;

        public Slot SlotGeom
        {
            get => slotGeom;

            set => slotGeom = value;
        }

        public SlotToy()
        {
            SlotGeom = new Slot();
        }

        public SlotToy( SlotToy source )
        {
            Set( source );
        }

        public override void SetPhysicalProperties( PhysicalToy source )
        {
            base.SetPhysicalProperties( source );

            SlotToy t = source as SlotToy;

            if ( t != null )
            {
                SlotGeom = t.SlotGeom.MakeCopy();
            }
        }

        public override GeometryBase GetGeometry()
        {
            return SlotGeom;
        }

        public override double GetAppropriateOffset( TargetOffsets offsets )
        {
            // Whenever an offset is chosen for a slot, the radial one is used.
            return offsets.OffsetRadial;
        }

        /// <summary>
        /// Reads and writes the wrapped slot directly, so SlotGeom must be set.
        /// </summary>
        public double Length { get => SlotGeom.Length; set => SlotGeom.Length = value; }

        public override double? GetProximityToFeature( TargetToy target, bool useRadialOffset )
        {
            // Half the slot width. Example: width 10 gives 5.
            double halfWidth = 0.5 * SlotGeom.Width;

            // Out-of-plane distance in the slot frame, compared against that value plus the
            // target offset; beyond it the slot is not a candidate and null is returned.
            if ( Math.Abs( ( !SlotGeom.Frame * target.Point ).z ) > halfWidth + target.GetTargetOffset() )
            {
                return null;
            }

            // When the target is close enough in plane, the base proximity always uses the radial
            // offset, whatever the caller passed.
            return base.GetProximityToFeature( target, true );
        }

        protected override List<DimensionableCharacteristic> GetDimensionsInner()
        {
            Slot slot;

            // Returns null when there is no slot geometry.
            if ((slot = this.SlotGeom)==null)
            {
                return null;
            }

            List<DimensionableCharacteristic> retVal = new List<DimensionableCharacteristic>();
            // Spacing for all the annotations scales with the larger of width and length.
            double max = Math.Max( slot.Width, slot.Length );
            double length = slot.Length;
            double width = slot.Width;

            // For a shortened slot, the smaller value is treated as the width. For example, length
            // 4 and width 10 swap to length 10 and width 4.
            if (slot.SlotType==Slot.TypeOfSlot.Shortened)
            {
                if (length<width)
                {
                    double temp = length;

                    length = width;
                    width = temp;
                }
            }

            // leader lines and interior dimensions
            // in slot frame: line parallel to slot center line, with offset large enough to draw dims
            // width is the same for both rectangular slot and shortened slot
            // lengths does not need to be along center line 
            double offsetToAvoidToy = max * 0.05;
            double lineLength = max * 0.05 * 2.0;

            // With length 20, the width leaders start at x = 11 and the label sits at x = 12; here
            // halfLength holds half the width.
            double posParallel = length/2.0 + offsetToAvoidToy;
            double posParallelLabel = posParallel + lineLength / 2;
            double halfLength = width / 2.0;

            DimensionableCharacteristicLeaderLine leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = slot.Frame * new NVector( posParallel, -halfLength, 0 ), ptB = slot.Frame * new NVector( posParallel + lineLength, -halfLength, 0 ) };
            retVal.Add( leaderLine );

            leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = slot.Frame * new NVector( posParallel, halfLength, 0 ), ptB = slot.Frame * new NVector( posParallel + lineLength, halfLength, 0 ) };
            retVal.Add( leaderLine );

            DimensionableCharacteristicLength dim = new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.Width, ptA = slot.Frame * new NVector( posParallelLabel, -halfLength, 0 ), ptB = slot.Frame * new NVector( posParallelLabel, halfLength, 0 ) };
            retVal.Add( dim );

            // and the other pair of leader lines
            posParallel = width / 2.0 + offsetToAvoidToy;
            posParallelLabel = posParallel + lineLength / 2;
            halfLength = length / 2.0;

            leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = slot.Frame * new NVector( -halfLength, posParallel, 0 ), ptB = slot.Frame * new NVector( -halfLength, posParallel + lineLength, 0 ) };
            retVal.Add( leaderLine );

            leaderLine = new DimensionableCharacteristicLeaderLine() { ID = DimensionableCharacteristicID.LeaderLine, ptA = slot.Frame * new NVector( halfLength, posParallel, 0 ), ptB = slot.Frame * new NVector( halfLength, posParallel + lineLength, 0 ) };
            retVal.Add( leaderLine );

            dim = new DimensionableCharacteristicLength() { ID = DimensionableCharacteristicID.Length, ptA = slot.Frame * new NVector( -halfLength, posParallelLabel, 0 ), ptB = slot.Frame * new NVector( halfLength, posParallelLabel, 0 ) };
            retVal.Add( dim );

            return retVal;
        }
    }
}
